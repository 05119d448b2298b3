/*
 * Drives the auto-adjust geometry and blending section: it builds the target, guide and
 * screen-type choice lists, and turns changes in coordinate, screen type, grid counts and blending
 * into cursor messages, device commands and panel updates. Most methods read and write the shared
 * `contents` outline object and the bound properties `Coordinate`, `ScreenType`,
 * `HorGridNum`/`VerGridNum` and `TargetValueIdx`. The target index picked in `initTargetList` is
 * what `ShowCameraPanel` later uses to choose a camera image or the stitched image. `blnRollback`
 * is raised around coordinate rollbacks after the cursor panel refuses a layout switch. History
 * rows and free-shape gamma uploads both read the first camera layout's history lists.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        #region function
        /// <summary>
        /// Fills `TargetList` according to `Coordinate` and the number of camera layouts. With
        /// coordinate 0 and one layout, it adds each layout with a non-empty `CameraID` as (ObjId,
        /// ObjName). With more than one layout, "Stitched Image" goes first and the cameras follow.
        /// With no layouts, or with coordinate 1, only the "---" placeholder is added.
        /// </summary>
        private void initTargetList()
        {
            ObservableCollection<KeyValuePair<string, string>> list = new ObservableCollection<KeyValuePair<string, string>>();
            if (Coordinate == 0) // 投影機座標 --> stitched image or 單一CamLayout
            {
                if (contents.CamLayoutInfo.CamLayoutList.Count == 1)
                {
                    // Layouts without a `CameraID` are skipped, so a single layout with no camera
                    // leaves the list empty until the fallback below.
                    contents.CamLayoutInfo.CamLayoutList.FindAll(o => !string.IsNullOrEmpty(o.CameraID)).ForEach(o =>
                    {
                        CameraObject Camerainfo = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(o.CameraID);
                        list.Add(new KeyValuePair<string, string>(Camerainfo.ObjId, Camerainfo.ObjName));
                    });
                }
                else if (contents.CamLayoutInfo.CamLayoutList.Count > 1)
                {
                    //stitched image 
                    list.Add(new KeyValuePair<string, string>("Stitched Image", "Stitched Image"));
                    contents.CamLayoutInfo.CamLayoutList.FindAll(o => !string.IsNullOrEmpty(o.CameraID)).ForEach(o =>
                    {
                        CameraObject Camerainfo = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(o.CameraID);
                        list.Add(new KeyValuePair<string, string>(Camerainfo.ObjId, Camerainfo.ObjName));
                    });
                }
                else
                {
                    list.Add(new KeyValuePair<string, string>("0", "---"));
                }
            }
            else if (Coordinate == 1)  // 攝影機座標 --> 單一CamLayout
            {
                list.Add(new KeyValuePair<string, string>("0", "---"));
            }
            // This fallback catches an empty camera list and any `Coordinate` other than 0 or 1,
            // so the list never ends up empty.
            if (list.Count == 0)
            {
                list.Add(new KeyValuePair<string, string>("0", "---"));
            }

            // The list is assigned before the index so that the index always refers to the new
            // entries.
            TargetList = list;
            // With several layouts, index 1 selects the first camera rather than "Stitched Image"
            // at index 0; for example, cameras A and B give [Stitched Image, A, B], and index 1 is
            // A. `preTargetValueIdx` is kept equal to the new index.
            if (Coordinate == 0 && contents.CamLayoutInfo.CamLayoutList.Count > 1) //投影機座標 --> stitched image 
            {
                TargetValueIdx = 1;
                preTargetValueIdx = 1;
            }
            else  //投影機座標 --> single camlayout / 攝影機座標 --> single camlayout
            {
                TargetValueIdx = 0;
                preTargetValueIdx = 0;
            }

            // The selector is enabled only when there is a real choice; a list holding just the
            // placeholder or just one camera disables it.
            if (TargetList.Count > 1)
                TargetEnable = true;
            else
                TargetEnable = false;
        }

        /// <summary>
        /// Keys 0–2 are the `GuideValue` options, and key 2 is the value that `changeShowCusor`
        /// treats as guides off.
        /// </summary>
        private void initShowGuide()
        {
            GuideItems.Clear();
            GuideItems.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("O_CA_GB_Adjust_SG_CursorGuide")));
            GuideItems.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("O_CA_GB_Adjust_SG_CursorOnly")));
            GuideItems.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("GL_OFF")));
        }

        /// <summary>
        /// Keys 0–3 match the cases in `changeScreenType` and are cast to `ScreenTypes` when the
        /// cursor message is built.
        /// </summary>
        private void initScreenType()
        {
            ScreenTypeList.Clear();
            ScreenTypeList.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("GL_Flat")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("GL_HorizontalCurve")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("GL_VerticalCurve")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(3, LanguageUtils.GetLanguageText("GL_H-VCurve")));
        }

        /// <summary>
        /// Builds one `DrawCursorMessage` from the current coordinate, screen type, grid counts and
        /// insert type, then sends it on the `ProjectorCursorChangeLayout` token. `IsInit` stays
        /// true only for the duration of the send.
        /// </summary>
        private void changeShowCusor(bool blnReset = false, bool blnInit = false, bool bIsStitchedImage = false)
        {
            IsInit = true; // Avoid to the problem that the result of Auto-Adjust is reset when update auto-adjust result listview
            LorviZa.ViewModels.Messager.DrawCursorMessage message = new LorviZa.ViewModels.Messager.DrawCursorMessage();
            message.CoordinateType = (LorviZa.Utilities.ContourUtil.CoordinatesType)Coordinate;
            ContentsOutlineObject pageOutline = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            // The cursor is kept inside a margin of 0.1 divided by the projector count on each
            // axis. For example, 2 projectors wide and 1 high give hor 0.05 and ver 0.1, so the
            // range runs from (0.05, 0.1) to (0.95, 0.9).
            double hor = 0.1 / pageOutline.PjLayoutInfo.PjLayoutNumH;
            double ver = 0.1 / pageOutline.PjLayoutInfo.PjLayoutNumV;

            // Both branches set the same range; only `ShowGrid` differs between the two
            // coordinates.
            if (Coordinate == 0) // 投影機座標 --> 畫面明暗充滿版面的灰色區域 --> 不用畫grid
            {
                // The coordinate of magnification button is different from area panel.
                message.CursorRange = new Rect(new Point(hor, ver), new Point((1 - hor), (1 - ver)));
                message.ShowGrid = false;
            }
            else  // 攝影機座標 --> 攝影機影像充滿版面的灰色區域 --> 要畫grid
            {
                message.CursorRange = new Rect(new Point(hor, ver), new Point((1 - hor), (1 - ver)));
                message.ShowGrid = true;
            }
            message.ScreenType = (LorviZa.Model.ScreenTypes)ScreenType;
            message.CursorVerNum = VerGridNum;
            message.CursorHorNum = HorGridNum;
            message.ShowCursor = true;
            message.ResetCursor = blnReset;
            message.Init = blnInit;
            message.IsStitchedImage = bIsStitchedImage;
            message.InsertType = InsertType;

            // Guide mode 2 turns off both the cursor and the grid, whatever the coordinate.
            if (GuideValue == 2)// 輔助線無
            {
                message.ShowCursor = false;
                message.ShowGrid = false;
            }

            WeakReferenceMessenger.Default.Send(message, LorviZa.ViewModels.Messager.MessageToken.ProjectorCursorChangeLayout);
            IsInit = false;
        }

        /// <summary>
        /// Stores the new screen type in `contents`, then sets the minimum grid counts for that
        /// type and the projector arrangement. For a curved type, `HandleInvalidData` is checked
        /// first; if it fails, the method returns early with the screen type rolled back and the
        /// minimums and grid counts unchanged.
        /// </summary>
        private void changeScreenType()
        {
            int SaveScreenType = contents.ScreenType; // 儲存畫面調整前的值
            contents.ScreenType = ScreenType;  // 畫面調整後的值 
            // 根據畫面類型改變分格數限制的最小值
            switch (ScreenType)
            {
                case 0: //Flat
                    // One camera layout uses fixed minimums. With several layouts, the axis the
                    // projectors are laid along needs at least layout count + 1 divisions; for
                    // example, 3 layouts in horizontal mode give `MinHorGridNum` 4 and
                    // `MinVerGridNum` 2.
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1) //機內投影 / Stacking / 單一投影機
                    {
                        MinHorGridNum = 2;
                        MinVerGridNum = 2;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode) //投影機水平擺放
                        {
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                            MinVerGridNum = 2;
                        }
                        else //投影機垂直擺放
                        {
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                        }
                    }
                    break;
                case 1: //Horizontal Curve
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1) //機內投影 / Stacking / 單一投影機
                    {
                        // Validation runs before any minimum is assigned, so a rejected type
                        // leaves the previous minimums in place.
                        if (!HandleInvalidData(SaveScreenType, 3, 2)) return;
                        MinHorGridNum = 3;
                        MinVerGridNum = 2;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode) //投影機水平擺放
                        {
                            // For example, 4 layouts placed horizontally propose a horizontal
                            // minimum of 5, which is checked against the current vertical count.
                            if (!HandleInvalidData(SaveScreenType, contents.CamLayoutInfo.CamLayoutList.Count() + 1, 2)) return;
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                            MinVerGridNum = 2;
                        }
                        else //投影機垂直擺放
                        {
                            if (!HandleInvalidData(SaveScreenType, 3, contents.CamLayoutInfo.CamLayoutList.Count() + 1)) return;
                            MinHorGridNum = 3;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                        }
                    }
                    break;
                case 2: //Vertical Curve
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1) //機內投影 / Stacking / 單一投影機
                    {
                        if (!HandleInvalidData(SaveScreenType, 2, 3)) return;
                        MinHorGridNum = 2;
                        MinVerGridNum = 3;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode) //投影機水平擺放
                        {
                            if (!HandleInvalidData(SaveScreenType, contents.CamLayoutInfo.CamLayoutList.Count() + 1, 3)) return;
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                            MinVerGridNum = 3;
                        }
                        else //投影機垂直擺放
                        {
                            if (!HandleInvalidData(SaveScreenType, 2, contents.CamLayoutInfo.CamLayoutList.Count() + 1)) return;
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                        }
                    }
                    break;
                case 3: //H-V Curve
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1) //機內投影 / Stacking / 單一投影機
                    {
                        if (!HandleInvalidData(SaveScreenType, 3, 3)) return;
                        MinHorGridNum = 3;
                        MinVerGridNum = 3;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode) //投影機水平擺放
                        {
                            if (!HandleInvalidData(SaveScreenType, contents.CamLayoutInfo.CamLayoutList.Count() + 1, 3)) return;
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                            MinVerGridNum = 3;
                        }
                        else//投影機垂直擺放
                        {
                            if (!HandleInvalidData(SaveScreenType, 3, contents.CamLayoutInfo.CamLayoutList.Count() + 1)) return;
                            MinHorGridNum = 3;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                        }
                    }
                    break;
            }
            // 防呆機制
            if (HorGridNum < MinHorGridNum)
                HorGridNum = MinHorGridNum;
            if (VerGridNum < MinVerGridNum)
                VerGridNum = MinVerGridNum;

            // This repeats the curve floor of 3 on curved axes apart from the switch, so it still
            // holds for any `ScreenType` value the switch does not handle.
            if (ScreenType == 1 || ScreenType == 3) // horizontal curve
            {
                if (HorGridNum < 3)
                    HorGridNum = 3;
            }
            if (ScreenType == 2 || ScreenType == 3) // vertical curve
            {
                if (VerGridNum < 3)
                    VerGridNum = 3;
            }
        }

        /// <summary>
        /// Returns false and restores both the stored and the bound screen type when either product
        /// exceeds 300 cells. Each candidate minimum is multiplied by the other axis's current
        /// count: for example, a candidate horizontal minimum of 3 with `VerGridNum` 120 gives 360,
        /// which is rejected.
        /// </summary>
        private bool HandleInvalidData(int SaveScreenType, int mHorGridNum, int mVerGridNum)
        {
            bool bResult = true;
            if (mHorGridNum * VerGridNum > 300 ||
                mVerGridNum * HorGridNum > 300)
            {
                contents.ScreenType = SaveScreenType;  //無效的資料不儲存 (避免遞迴之後, 反而溢位的問題 (V324.set的格子數,也不超過100x100)
                ScreenType = SaveScreenType;  // 無效的資料不設定
                bResult = false; // 有溢位,就算無效
            }

            return bResult;
        }

        /// <summary>
        /// Copies the bound margin setting straight into the outline object.
        /// </summary>
        private void changeMarginEnable()
        {
            contents.MarginEnable = MarginSetting;
        }

        /// <summary>
        /// Runs inside a progress dialog with its button disabled. For every device ID in every
        /// projector layout, it sends an "EDGE BLENDING" MIS command; IDs that resolve to neither
        /// `FmpOutput` nor `ProjectorObject` are skipped. When all devices are done, the cursor
        /// panel is told the new blending state.
        /// </summary>
        private void changeBlendingEnable()
        {
            ProgressBarWindow.ShowDialog(null, () =>
            {
                foreach (var mPjLayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    if (mPjLayout.DevicseID.Count > 0)
                    {
                        foreach (var deviceID in mPjLayout.DevicseID)
                        {
                            BaseObject baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID);
                            if (baseObject is FmpOutput)
                            {
                                // `FmpOutput` devices go through the controller that owns the
                                // output and are addressed by output index; they get only 1 (on)
                                // or 0 (off), with no free-shape variant.
                                var Controller = GetFmpControllerByOutput(deviceID);
                                var OutputID = GetFmpOutputIndex(deviceID);

                                Service.IIAPjCmdValueSet settingItem = new Service.IIAPjCmdValueSet();

                                if (EdgeBlending)
                                {
                                    settingItem.valueIdx = 1; // On
                                }
                                else
                                {
                                    settingItem.valueIdx = 0; // Off
                                }

                                Controller.SetCustomCommand(Service.VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", OutputID, settingItem);
                            }
                            else if (baseObject is ProjectorObject)
                            {
                                var mController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) as ProjectorController;
                                if (mController is not null)
                                {
                                    Service.IIAPjCmdValueSet settingItem = new Service.IIAPjCmdValueSet();

                                    if (EdgeBlending)
                                    {
                                        // When a free-shape slot is set, the value is the slot
                                        // number + 2, so `FreeShapeSaveIn` 1 sends 3 and 2 sends
                                        // 4; 1 remains plain on.
                                        if (contents.FreeShapeSaveIn > 0)
                                        {
                                            settingItem.valueIdx = contents.FreeShapeSaveIn + 2;
                                        }
                                        else
                                        {
                                            settingItem.valueIdx = 1; // On
                                        }
                                    }
                                    else
                                    {
                                        settingItem.valueIdx = 0; // Off
                                    }

                                    mController.SetCustomCommand(Service.VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", settingItem);
                                }
                            }
                        }
                    }
                }

                //更新Cursor右側面板是否支援Gamma調整
                var CursorPanelView = App.GetService<LorviZa.Views.Pages.Contents.ProjectorContentsCursorPanel>();
                // This step runs after every device command in the same dialog action, so the
                // panel changes only once the commands have been issued.
                if (CursorPanelView is not null)
                {
                    CursorPanelView.SetEdgeBlendingEnable(EdgeBlending);
                }
            }, LanguageUtils.GetLanguageText("O_CA_GB_Running"), LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"), isEnabledBtn: false);
        }

        /// <summary>
        /// Rebuilds the history grid from the first camera layout. It uses `GeoFSHistory` when a
        /// free-shape slot is set and `GeoHistory` otherwise. Row 0 is the original baseline, later
        /// rows are attempts, and a saved-settings row may be inserted second. The selection is
        /// then cleared.
        /// </summary>
        public void RefreshHistoryView()
        {
            ContentsOutlineObject mObj = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as ContentsOutlineObject;
            if (mObj != null)
            {
                ObservableCollection<Views.Pages.Contents.ExecuteResult> Source = new ObservableCollection<Views.Pages.Contents.ExecuteResult>();
                // At least one camera layout is required here; indexing an empty list throws.
                var mCamLayout = mObj.CamLayoutInfo.CamLayoutList[0];
                List<AutoAdjustHistory> mGeoHistory = new List<AutoAdjustHistory>();
                if (mObj.FreeShapeSaveIn > 0)
                {
                    mGeoHistory = mCamLayout.GeoFSHistory;
                }
                else
                {
                    mGeoHistory = mCamLayout.GeoHistory;
                }

                foreach (var mHistory in mGeoHistory)
                {
                    Views.Pages.Contents.ExecuteResult mExeResult = new Views.Pages.Contents.ExecuteResult();
                    // The first history entry is shown as the original, with no result, no lock
                    // and no delete.
                    if (mGeoHistory.IndexOf(mHistory) == 0)
                    {
                        mExeResult.Date = mHistory.UpdateTime;
                        mExeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        mExeResult.Result = "---";
                        mExeResult.ResultColor = new SolidColorBrush(Colors.White);
                    }
                    else
                    {
                        // The attempt number comes from stripping "Attempt" out of the stored
                        // name; for example, "Attempt3" becomes "3" and is appended to the
                        // localized attempt label.
                        string strTemp = mHistory.Name.Replace("Attempt", "");
                        mExeResult.Date = mHistory.UpdateTime;
                        mExeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + strTemp;
                        // An NG auto-adjust is shown as the localized "fair" text in orange; every
                        // other result is shown as OK.
                        if (mHistory.AdjustResult == AdjustResultTypes.AutoAdjustNG)
                        {
                            mExeResult.Result = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair");
                            mExeResult.ResultColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFEB8E03"));
                        }
                        else
                        {
                            mExeResult.Result = LanguageUtils.GetLanguageText("GL_OK");
                            mExeResult.ResultColor = new SolidColorBrush(Colors.White);
                        }
                        // Lock, unlock and delete are offered only with a license and outside
                        // free-shape mode; otherwise all three flags are false.
                        if (IsHasLicense && mObj.FreeShapeSaveIn == 0)
                        {
                            mExeResult.IsLocked = mHistory.IsGeoAdjustDataLocked;
                            mExeResult.IsUnLocked = !mHistory.IsGeoAdjustDataLocked;
                            mExeResult.IsDeletable = true;
                        }
                        else
                        {
                            mExeResult.IsLocked = false;
                            mExeResult.IsUnLocked = false;
                            mExeResult.IsDeletable = false;
                        }
                    }
                    Source.Add(mExeResult);
                }

                //Geo save setting FS 不會有setting (FS 反應測試指示, 去SaveSetting時, 會導致當機, 所以在這修正)
                if (mCamLayout.GeoSetting.CursorInfoList.Count() != 0 && IsHasLicense && mObj.FreeShapeSaveIn == 0)
                {
                    Views.Pages.Contents.ExecuteResult mExeResult = new Views.Pages.Contents.ExecuteResult();
                    mExeResult.Date = mCamLayout.GeoSetting.UpdateTime;
                    mExeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Saved_Setting");
                    mExeResult.Result = "---";
                    mExeResult.ResultColor = new SolidColorBrush(Colors.White);
                    // Inserting at index 1 places the saved-settings row directly after the
                    // Original row.
                    Source.Insert(1, mExeResult);
                }

                DataGridItemSource = Source;
                // -1 leaves no row selected after the source is replaced.
                SelectedHistoryIndex = -1;
            }
        }
        /// <summary>
        /// Asks the cursor panel to show the screen layout. A non-zero result sets both this
        /// `Coordinate` and the panel's coordinate back to 0, with `blnRollback` raised only around
        /// those assignments. A zero result enables the cursor+guide mode and sets the panel's
        /// coordinate to 1.
        /// </summary>
        private void ShowScreenPanel()
        {
            var mPanel = App.GetService<Views.Pages.Contents.ProjectorContentsCursorPanel>();
            if (mPanel is not null)
            {
                var mPanelVM = mPanel.DataContext as ProjectorContentsCursorPanelViewModel;
                if (mPanelVM is not null)
                {
                    //點畫面清單height或depth -> show screen list popup
                    if (mPanel.ShowScreenLayout() != 0)
                    {
                        blnRollback = true; //不讓遞迴
                        Coordinate = 0;
                        mPanelVM.Coordinate = 0;
                        blnRollback = false; // 還原
                    }
                    else // screen adj
                    {
                        ShowGuideType = 0;   // cursor+guide
                        IsShowGuideEnable = true;
                        mPanelVM.Coordinate = 1; //投影機→攝影機            
                        mPanel.ShowGuideLine(ShowGuideType);
                        mPanel.ShowGuide(ShowGuideType);
                    }
                }
            }
        }
        /// <summary>
        /// The payload is an empty string; only the `ProjectorCursorDraw` token tells receivers
        /// what to do.
        /// </summary>
        private void DrawMiddlePanelCursor()
        {
            WeakReferenceMessenger.Default.Send("", LorviZa.ViewModels.Messager.MessageToken.ProjectorCursorDraw);
        }
        /// <summary>
        /// Chooses the image for the panel, then switches it to the camera layout. With several
        /// targets, `TargetValueIdx` − 1 picks the camera folder; for example, index 2 gives
        /// ImageIndex 1 and folder Cam002. Index 0 (Stitched Image) uses the rotated stitched image
        /// instead. A single target always uses Cam001.
        /// </summary>
        private void ShowCameraPanel()
        {
            var mPanel = App.GetService<Views.Pages.Contents.ProjectorContentsCursorPanel>();
            if (mPanel is not null)
            {
                var mPanelVM = mPanel.DataContext as ProjectorContentsCursorPanelViewModel;
                if (mPanelVM is not null)
                {
                    if (TargetList.Count > 1)
                    {
                        int ImageIndex = TargetValueIdx - 1;
                        if (ImageIndex >= 0)
                        {
                            string mImgPath1 = ProjectManager.GetInstance().GetWorkspace();
                            mImgPath1 = mImgPath1 + @"\" + contents.ObjId;
                            string SrcPath1 = string.Format(@"{0}\testK\Cam{1}\cursor_adjust.png", mImgPath1, (ImageIndex + 1).ToString("000"));

                            // The path is set even when the file is missing; `ShowImage` alone
                            // tells the panel whether the file exists.
                            if (File.Exists(SrcPath1))
                            {
                                mPanelVM.ShowImage = true;
                            }
                            else
                            {
                                mPanelVM.ShowImage = false;
                            }
                            mPanelVM.ShowImagePath = SrcPath1;
                        }
                        else//TargetValueIdx == 0 --> stitched image
                        {
                            string mCursorTempPath = ProjectFileUtils.GetAutoAjustGeoTempDir(contents.ObjId);
                            string SrcPath = string.Format(@"{0}\Cursor\StitchedImageRotate.png", mCursorTempPath);
                            //作旋轉
                            RotateStitchedImage();
                            if (File.Exists(SrcPath))
                            {
                                mPanelVM.ShowImage = true;
                            }
                            else
                            {
                                mPanelVM.ShowImage = false;
                            }
                            mPanelVM.ShowImagePath = SrcPath;
                        }
                    }
                    else
                    {
                        int ImageIndex = 0;
                        string mImgPath1 = ProjectManager.GetInstance().GetWorkspace();
                        mImgPath1 = mImgPath1 + @"\" + contents.ObjId;
                        string SrcPath1 = string.Format(@"{0}\testK\Cam{1}\cursor_adjust.png", mImgPath1, (ImageIndex + 1).ToString("000"));

                        if (File.Exists(SrcPath1))
                        {
                            mPanelVM.ShowImage = true;
                        }
                        else
                        {
                            mPanelVM.ShowImage = false;
                        }
                        mPanelVM.ShowImagePath = SrcPath1; //顯示影像
                    }

                    // A non-zero result from the panel sets both coordinates back to 1. On
                    // success, guides are turned off, the panel's coordinate is set to 0 and
                    // cursor task processing is stopped.
                    if (mPanel.ShowCameraLayout() != 0)
                    {
                        blnRollback = true; //不讓遞迴
                        Coordinate = 1;
                        mPanelVM.Coordinate = 1;
                        blnRollback = false; // 還原
                    }
                    else
                    {
                        ShowGuideType = 2;    // off
                        IsShowGuideEnable = false;
                        mPanelVM.Coordinate = 0; //攝影機→投影機
                        mPanel.ShowGuideLine(ShowGuideType);
                        mPanel.ShowGuide(ShowGuideType);
                        ProjectorCursorTaskProcessor.StopProcessing();
                    }
                }
            }
        }

        /// <summary>
        /// Writes `StitchedImageRotate.png`, a copy of `StitchedImage.png` rotated to the outline's
        /// orientation mode: Portrait is unchanged, Portrait_Reversal is turned 180°, LandScape 90°
        /// and LandScape_Flipped 270°. If the source file is missing, nothing is written.
        /// </summary>
        private void RotateStitchedImage()
        {
            string mCursorTempPath = ProjectFileUtils.GetAutoAjustGeoTempDir(contents.ObjId);
            string SrcPath = string.Format(@"{0}\Cursor\StitchedImage.png", mCursorTempPath);
            string tarPath = string.Format(@"{0}\Cursor\StitchedImageRotate.png", mCursorTempPath);
            if (File.Exists(SrcPath))
            {

                using (System.Drawing.Image image = System.Drawing.Image.FromFile(SrcPath))
                {
                    // Only the four listed orientation modes assign a size; the landscape modes
                    // swap width and height, so a 1920×1080 source gets a 1080×1920 canvas.
                    int width = 0;
                    int height = 0;

                    if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait)
                    {
                        width = image.Width;
                        height = image.Height;
                    }
                    else if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Reversal)
                    {
                        width = image.Width;
                        height = image.Height;
                    }
                    else if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape)
                    {
                        width = image.Height;
                        height = image.Width;
                    }
                    else if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                    {
                        width = image.Height;
                        height = image.Width;
                    }

                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
                    bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                    {

                        // The drawing is moved to the canvas centre, rotated, and then shifted
                        // back by half the source size, so the source centre lands on the canvas
                        // centre. For a LandScape 1920×1080 source, that centre is (540, 960) on
                        // the 1080×1920 canvas. Integer halving drops half a pixel on odd sizes.
                        g.TranslateTransform(width / 2, height / 2);
                        if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait)
                        {
                            // Do nothing
                        }
                        else if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Reversal)
                        {
                            g.RotateTransform(180);
                        }
                        else if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape)
                        {
                            g.RotateTransform(90);
                        }
                        else if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            g.RotateTransform(270);
                        }
                        g.TranslateTransform(-image.Width / 2, -image.Height / 2);
                        g.DrawImage(image, new System.Drawing.Point(0, 0));
                    }
                    bitmap.Save(tarPath, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Takes the free-shape history entry at `CurrentHistoryIndex` from the first camera
        /// layout's `GeoFSHistory` and builds its folder path under the workspace. For each
        /// projector device, it writes a gamma-adjusted copy of that device's blend image and
        /// uploads the copy as FREESHAPE data to slot `FreeShapeSaveIn` − 1. It then deletes the
        /// device's cached preview image for that slot.
        /// </summary>
        public void ApplyFreeShapeDataWithGamma()
        {
            //從History尋找到geoFS
            ContentsOutlineObject pageOutline = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            AutoAdjustHistory mHistory = contents.CamLayoutInfo.CamLayoutList[0].GeoFSHistory[CurrentHistoryIndex];
            string mPath = Path.Combine(Path.Combine(ProjectManager.GetInstance().GetWorkspace(), pageOutline.ObjId), AUTO_ADJUST_HISTORY_FOLDER_NAME, "geoFS", mHistory.Name);
            IIAController.Controller.OpencvUtilController controller = new IIAController.Controller.OpencvUtilController();

            // `i` counts devices across all layouts in iteration order and is not reset per
            // layout. For example, two devices in the first layout and one in the second map to
            // projector_01, projector_02 and projector_03.
            int i = 0;
            foreach (var layout in pageOutline.PjLayoutInfo.PjLayoutList)
            {
                foreach (var id in layout.DevicseID)
                {
                    string originFilePath = mPath + "\\projector_" + (i + 1).ToString("00") + ".png";
                    string savePath = mPath + "\\projector_" + (i + 1).ToString("00") + "_gamma.png";
                    if (File.Exists(originFilePath))
                    {
                        controller.SaveEdgeBlendIMGWithGamma(originFilePath, savePath, Gamma);
                    }

                    // The gamma file is checked separately, so a `_gamma.png` already on disk is
                    // still uploaded when the original image is missing.
                    if (File.Exists(savePath))
                    {
                        Service.IIAFmpCgiContent mCommand = new Service.IIAFmpCgiContent();
                        Service.IIAFmpCgiData mCgiData = new Service.IIAFmpCgiData();
                        mCgiData.DataType = Service.FmpCgiDataTypes.FREESHAPE;
                        mCgiData.Data = File.ReadAllBytes(savePath);
                        mCommand.FmpCgiDataList.Add(mCgiData);
                        // When the lookup does not yield a `ProjectorController`, the `as` cast
                        // gives null and that device gets no upload.
                        var mController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as Controller.ProjectorController;
                        if (mController != null)
                        {
                            // The slot is zero-based here: `FreeShapeSaveIn` 2 uploads to slot 1
                            // and removes `eb_freeshape1.png`.
                            mController.UploadFreeShapeData(mCommand, pageOutline.FreeShapeSaveIn - 1, Service.FmpCgiDataTypes.FREESHAPE);
                            var mPjObject = IIAController.Controller.MasterDataManager.Default.GetObject(id) as ProjectorObject;
                            if (mPjObject != null)
                            {
                                string PreViewFile = Controller.ProjectManager.GetInstance().GetObjectSpace(mPjObject) + $"eb_freeshape{pageOutline.FreeShapeSaveIn - 1}.png";
                                if (File.Exists(PreViewFile))
                                {
                                    File.Delete(PreViewFile);
                                }
                            }
                        }
                    }
                    // The counter advances even when files are missing, so file numbering stays
                    // tied to device position.
                    i++;
                }
            }
        }
        #endregion
    }
}
