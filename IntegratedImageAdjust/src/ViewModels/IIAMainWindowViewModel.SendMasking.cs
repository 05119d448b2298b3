/*
 * Turns the masking part of a loaded projector file into the app's own adjustment history, then
 * pushes the same masking to the projector. For each of three numbered settings sets
 * (MASKING_SETTING, MASKING_FIXED, MASKING_FREE, MASKING_BITMAP and their 2 and 3 variants), it
 * resets one slot of the projector object's MaskBmpHistoryList. It fills that slot with a
 * MaskAdjustData holding a four-edge line mask and a picture mask, and asks the controller for a
 * bitmap of the free mask. The three bitmaps are held open in nested using blocks. Once all three
 * history slots are built, each set's line segments and a PNG rendered from its bitmap are
 * imported into storages PC1, PC2 and PC3 in turn. Finally the controller is told which memory to
 * use, taken from the file's control mode.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection.Metadata;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using Newtonsoft.Json.Linq;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.Views;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
        private int SendEdgeBlendingToProjector(string deviceId, PrjsListItem geoPrjFile)
        {
            int ret = 0;
            var controller = ProjectManager.GetInstance().GetController(deviceId);
            return ret;
        }

        private int SendBlackLevelToProjector(string deviceId, PrjsListItem geoPrjFile)
        {
            int ret = 0;
            var controller = ProjectManager.GetInstance().GetController(deviceId);
            return ret;
        }

        /// <summary>
        /// Results come through side effects on the projector object, files under its data folder
        /// and the projector controller. It needs MaskBmpHistoryList to have at least three slots,
        /// since slots 0, 1 and 2 are indexed directly.
        /// </summary>
        private int SendMaskingToProjector(string deviceId, PrjsListItem geoPrjFile)
        {
            int ret = 0;
            // Both lookups use the same deviceId. An as-cast yields null when the object or
            // controller is not of the expected type, and the check below treats that like a
            // missing device.
            var proj = MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;
            var projController = ProjectManager.GetInstance().GetController(deviceId) as ProjectorController;
            // One OpencvUtilController is created per call and used for all three PNG exports
            // further down.
            OpencvUtilController wrapper = new OpencvUtilController();
            // Every mask file name below is appended to this folder path.
            var dataFolderPath = ProjectManager.GetInstance().GetObjectSpace(proj);

            // If either lookup fails, no history entry is built and nothing is sent to the
            // projector.
            if (proj != null && projController != null)
            {
                var cm_type = geoPrjFile.MASKING_SETTING.ControlMode;
                // The stored index is zero-based, so a control mode of 2 becomes index 1 and 3
                // becomes 2, while 0 is clamped to index 0 rather than -1.
                proj.AdjustInfo.MaskSaveInIndex = cm_type > 0 ? cm_type - 1 : 0;
                //  0:Off、1:第1メモリー、2:第2メモリー、3:第3メモリー
                var enable_mask_correction = cm_type != 0;
                // The working slot is reset to the first history slot, whichever memory the file
                // selects.
                proj.MaskWorkingSaveInIndex = 0;
                // Slot 0 is created when missing and otherwise emptied, so after this step it
                // holds only the entry built below; earlier entries in this slot are dropped.
                if (proj.AdjustInfo.MaskBmpHistoryList[0] == null)
                {
                    proj.AdjustInfo.MaskBmpHistoryList[0] = new AdjustHistory();
                }
                else
                {
                    proj.AdjustInfo.MaskBmpHistoryList[0].AdjustDataList.Clear();
                }

                // Exactly one MaskAdjustData is added per slot; this one mirrors settings set 1 of
                // the file.
                MaskAdjustData maskData = new MaskAdjustData();
                proj.AdjustInfo.MaskBmpHistoryList[0].AdjustDataList.Add(maskData);
                maskData.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                // RequiresSending is cleared here; the same settings are sent to the projector
                // directly in the innermost block below.
                maskData.RequiresSending = false;
                maskData.IsInitLine = true;

                // The enable flag from ControlMode goes into all three history entries, so a mode
                // of 0 disables correction in every one of them even though their line and picture
                // settings are still filled in.
                maskData.MaskSetting.Enable = enable_mask_correction; //マスキング補正の有効状態

                // Flags in the file are integers and any nonzero value counts as true here, unlike
                // the per-edge ENABLE_n flags below, which must equal exactly 1.
                bool isLinelEnable = (geoPrjFile.MASKING_SETTING.ENABLE_FIXED != 0);
                bool isLinelInvert = (geoPrjFile.MASKING_FIXED.INVERSE != 0);

                // A fresh MaskAdjustData may have a null MaskList, so the list is created before
                // the line and picture masks are added.
                if (maskData.MaskList == null)
                {
                    maskData.MaskList = new List<MaskDataModel>();
                }
                // The line entry is type 0 with zIndex 5 and guid "Line"; the picture entry added
                // after it is type 4 with zIndex 0, so the line entry has the higher zIndex of the
                // two.
                MaskDataModel line = new MaskDataModel
                {
                    isEnable = isLinelEnable,
                    isInvert = isLinelInvert,
                    type = 0,
                    countIndex = 0,
                    zIndex = 5,
                    guid = "Line",
                };
                maskData.MaskList.Add(line);

                // The enable and invert flags are kept both on the line entry and on maskData
                // itself.
                maskData.IsLineEnable = isLinelEnable;
                maskData.IsLineInvert = isLinelInvert;

                // Each edge is stored as two points. Without inversion, left and lower run END1 to
                // END2 while upper and right run END2 to END1; for example, LineUpperPoint1 gets
                // (END2_X_1, END2_Y_1). The inverted branch swaps Point1 and Point2 on every edge,
                // reversing each segment's direction.
                if (isLinelInvert == false)
                {
                    maskData.LineLeftPoint1 = new Point(geoPrjFile.MASKING_FIXED.END1_X_0, geoPrjFile.MASKING_FIXED.END1_Y_0);
                    maskData.LineLeftPoint2 = new Point(geoPrjFile.MASKING_FIXED.END2_X_0, geoPrjFile.MASKING_FIXED.END2_Y_0);

                    maskData.LineUpperPoint1 = new Point(geoPrjFile.MASKING_FIXED.END2_X_1, geoPrjFile.MASKING_FIXED.END2_Y_1);
                    maskData.LineUpperPoint2 = new Point(geoPrjFile.MASKING_FIXED.END1_X_1, geoPrjFile.MASKING_FIXED.END1_Y_1);

                    maskData.LineRightPoint1 = new Point(geoPrjFile.MASKING_FIXED.END2_X_2, geoPrjFile.MASKING_FIXED.END2_Y_2);
                    maskData.LineRightPoint2 = new Point(geoPrjFile.MASKING_FIXED.END1_X_2, geoPrjFile.MASKING_FIXED.END1_Y_2);

                    maskData.LineLowerPoint1 = new Point(geoPrjFile.MASKING_FIXED.END1_X_3, geoPrjFile.MASKING_FIXED.END1_Y_3);
                    maskData.LineLowerPoint2 = new Point(geoPrjFile.MASKING_FIXED.END2_X_3, geoPrjFile.MASKING_FIXED.END2_Y_3);
                }
                else
                {
                    maskData.LineLeftPoint1 = new Point(geoPrjFile.MASKING_FIXED.END2_X_0, geoPrjFile.MASKING_FIXED.END2_Y_0);
                    maskData.LineLeftPoint2 = new Point(geoPrjFile.MASKING_FIXED.END1_X_0, geoPrjFile.MASKING_FIXED.END1_Y_0);

                    maskData.LineUpperPoint1 = new Point(geoPrjFile.MASKING_FIXED.END1_X_1, geoPrjFile.MASKING_FIXED.END1_Y_1);
                    maskData.LineUpperPoint2 = new Point(geoPrjFile.MASKING_FIXED.END2_X_1, geoPrjFile.MASKING_FIXED.END2_Y_1);

                    maskData.LineRightPoint1 = new Point(geoPrjFile.MASKING_FIXED.END1_X_2, geoPrjFile.MASKING_FIXED.END1_Y_2);
                    maskData.LineRightPoint2 = new Point(geoPrjFile.MASKING_FIXED.END2_X_2, geoPrjFile.MASKING_FIXED.END2_Y_2);

                    maskData.LineLowerPoint1 = new Point(geoPrjFile.MASKING_FIXED.END2_X_3, geoPrjFile.MASKING_FIXED.END2_Y_3);
                    maskData.LineLowerPoint2 = new Point(geoPrjFile.MASKING_FIXED.END1_X_3, geoPrjFile.MASKING_FIXED.END1_Y_3);
                }

                // The picture entry keeps only the file name; the full path is built below by
                // prefixing the data folder.
                var fileNameMask0 = "manual_Mask_old_0.png";
                MaskDataModel pic0 = new MaskDataModel
                {
                    zIndex = 0,
                    countIndex = 0,
                    filepath = fileNameMask0,
                    guid = "Default",
                    isEnable = (geoPrjFile.MASKING_SETTING.ENABLE_FREE != 0),
                    type = 4,
                };
                maskData.MaskList.Add(pic0);

                // This is plain string concatenation, so dataFolderPath must already end with a
                // directory separator for the file to land inside the folder.
                var src_mask_bmp_path_0 = dataFolderPath + fileNameMask0;
                var isPicInvert0 = (geoPrjFile.MASKING_FREE.INVERSE != 0);
                // The controller turns the file's MASKING_BITMAP into a bitmap, given this path
                // and the free-mask invert flag. The using block keeps the bitmap alive until the
                // innermost block has rendered and sent it, and disposes it afterwards, also when
                // an exception leaves the block.
                using (var output_bmp = projController.ExportMaskingDefaultImage(geoPrjFile.MASKING_BITMAP, src_mask_bmp_path_0, isPicInvert0))
                {
                    // Slot 1 is reset the same way as slot 0 and filled from settings set 2
                    // (MASKING_SETTING2, MASKING_FIXED2, MASKING_FREE2).
                    if (proj.AdjustInfo.MaskBmpHistoryList[1] == null)
                    {
                        proj.AdjustInfo.MaskBmpHistoryList[1] = new AdjustHistory();
                    }
                    else
                    {
                        proj.AdjustInfo.MaskBmpHistoryList[1].AdjustDataList.Clear();
                    }

                    // This is the same entry setup as maskData, including the enable flag shared
                    // from ControlMode.
                    MaskAdjustData maskData2 = new MaskAdjustData();
                    proj.AdjustInfo.MaskBmpHistoryList[1].AdjustDataList.Add(maskData2);
                    maskData2.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                    maskData2.RequiresSending = false;
                    maskData2.IsInitLine = true;

                    maskData2.MaskSetting.Enable = enable_mask_correction; //マスキング補正の有効状態

                    bool isLinelEnable2 = (geoPrjFile.MASKING_SETTING2.ENABLE_FIXED != 0);
                    bool isLinelInvert2 = (geoPrjFile.MASKING_FIXED2.INVERSE != 0);

                    if (maskData2.MaskList == null)
                    {
                        maskData2.MaskList = new List<MaskDataModel>();
                    }
                    MaskDataModel line2 = new MaskDataModel
                    {
                        isEnable = isLinelEnable2,
                        isInvert = isLinelInvert2,
                        type = 0,
                        countIndex = 0,
                        zIndex = 5,
                        guid = "Line",
                    };
                    maskData2.MaskList.Add(line2);

                    maskData2.IsLineEnable = isLinelEnable2;
                    maskData2.IsLineInvert = isLinelInvert2;

                    // Same edge order and inversion swap as for set 1, read from MASKING_FIXED2.
                    if (isLinelInvert2 == false)
                    {
                        maskData2.LineLeftPoint1 = new Point(geoPrjFile.MASKING_FIXED2.END1_X_0, geoPrjFile.MASKING_FIXED2.END1_Y_0);
                        maskData2.LineLeftPoint2 = new Point(geoPrjFile.MASKING_FIXED2.END2_X_0, geoPrjFile.MASKING_FIXED2.END2_Y_0);

                        maskData2.LineUpperPoint1 = new Point(geoPrjFile.MASKING_FIXED2.END2_X_1, geoPrjFile.MASKING_FIXED2.END2_Y_1);
                        maskData2.LineUpperPoint2 = new Point(geoPrjFile.MASKING_FIXED2.END1_X_1, geoPrjFile.MASKING_FIXED2.END1_Y_1);

                        maskData2.LineRightPoint1 = new Point(geoPrjFile.MASKING_FIXED2.END2_X_2, geoPrjFile.MASKING_FIXED2.END2_Y_2);
                        maskData2.LineRightPoint2 = new Point(geoPrjFile.MASKING_FIXED2.END1_X_2, geoPrjFile.MASKING_FIXED2.END1_Y_2);

                        maskData2.LineLowerPoint1 = new Point(geoPrjFile.MASKING_FIXED2.END1_X_3, geoPrjFile.MASKING_FIXED2.END1_Y_3);
                        maskData2.LineLowerPoint2 = new Point(geoPrjFile.MASKING_FIXED2.END2_X_3, geoPrjFile.MASKING_FIXED2.END2_Y_3);
                    }
                    else
                    {
                        maskData2.LineLeftPoint1 = new Point(geoPrjFile.MASKING_FIXED2.END2_X_0, geoPrjFile.MASKING_FIXED2.END2_Y_0);
                        maskData2.LineLeftPoint2 = new Point(geoPrjFile.MASKING_FIXED2.END1_X_0, geoPrjFile.MASKING_FIXED2.END1_Y_0);

                        maskData2.LineUpperPoint1 = new Point(geoPrjFile.MASKING_FIXED2.END1_X_1, geoPrjFile.MASKING_FIXED2.END1_Y_1);
                        maskData2.LineUpperPoint2 = new Point(geoPrjFile.MASKING_FIXED2.END2_X_1, geoPrjFile.MASKING_FIXED2.END2_Y_1);

                        maskData2.LineRightPoint1 = new Point(geoPrjFile.MASKING_FIXED2.END1_X_2, geoPrjFile.MASKING_FIXED2.END1_Y_2);
                        maskData2.LineRightPoint2 = new Point(geoPrjFile.MASKING_FIXED2.END2_X_2, geoPrjFile.MASKING_FIXED2.END2_Y_2);

                        maskData2.LineLowerPoint1 = new Point(geoPrjFile.MASKING_FIXED2.END2_X_3, geoPrjFile.MASKING_FIXED2.END2_Y_3);
                        maskData2.LineLowerPoint2 = new Point(geoPrjFile.MASKING_FIXED2.END1_X_3, geoPrjFile.MASKING_FIXED2.END1_Y_3);
                    }

                    // Set 2's picture entry refers to manual_Mask_old_1.png; the numeric suffix is
                    // one less than the settings set number.
                    var fileNameMask1 = "manual_Mask_old_1.png";
                    MaskDataModel pic1 = new MaskDataModel
                    {
                        zIndex = 0,
                        countIndex = 0,
                        filepath = fileNameMask1,
                        guid = "Default",
                        isEnable = (geoPrjFile.MASKING_SETTING2.ENABLE_FREE != 0),
                        type = 4,
                    };
                    maskData2.MaskList.Add(pic1);

                    var src_mask_bmp_path_1 = dataFolderPath + fileNameMask1;
                    var isPicInvert1 = (geoPrjFile.MASKING_FREE2.INVERSE != 0);
                    // The second bitmap comes from MASKING_BITMAP2; its using block nests inside
                    // the first so that both stay open together.
                    using (var output_bmp2 = projController.ExportMaskingDefaultImage(geoPrjFile.MASKING_BITMAP2, src_mask_bmp_path_1, isPicInvert1))
                    {
                        // Slot 2 holds settings set 3; after this block all three slots contain
                        // one entry each, before anything is sent.
                        if (proj.AdjustInfo.MaskBmpHistoryList[2] == null)
                        {
                            proj.AdjustInfo.MaskBmpHistoryList[2] = new AdjustHistory();
                        }
                        else
                        {
                            proj.AdjustInfo.MaskBmpHistoryList[2].AdjustDataList.Clear();
                        }

                        // Same entry setup again, this time for settings set 3.
                        MaskAdjustData maskData3 = new MaskAdjustData();
                        proj.AdjustInfo.MaskBmpHistoryList[2].AdjustDataList.Add(maskData3);
                        maskData3.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                        maskData3.RequiresSending = false;
                        maskData3.IsInitLine = true;

                        maskData3.MaskSetting.Enable = enable_mask_correction; //マスキング補正の有効状態

                        bool isLinelEnable3 = (geoPrjFile.MASKING_SETTING3.ENABLE_FIXED != 0);
                        bool isLinelInvert3 = (geoPrjFile.MASKING_FIXED3.INVERSE != 0);

                        if (maskData3.MaskList == null)
                        {
                            maskData3.MaskList = new List<MaskDataModel>();
                        }
                        MaskDataModel line3 = new MaskDataModel
                        {
                            isEnable = isLinelEnable3,
                            isInvert = isLinelInvert3,
                            type = 0,
                            countIndex = 0,
                            zIndex = 5,
                            guid = "Line",
                        };
                        maskData3.MaskList.Add(line3);

                        maskData3.IsLineEnable = isLinelEnable3;
                        maskData3.IsLineInvert = isLinelInvert3;

                        // Same edge mapping as the other two sets, read from MASKING_FIXED3.
                        if (isLinelInvert3 == false)
                        {
                            maskData3.LineLeftPoint1 = new Point(geoPrjFile.MASKING_FIXED3.END1_X_0, geoPrjFile.MASKING_FIXED3.END1_Y_0);
                            maskData3.LineLeftPoint2 = new Point(geoPrjFile.MASKING_FIXED3.END2_X_0, geoPrjFile.MASKING_FIXED3.END2_Y_0);

                            maskData3.LineUpperPoint1 = new Point(geoPrjFile.MASKING_FIXED3.END2_X_1, geoPrjFile.MASKING_FIXED3.END2_Y_1);
                            maskData3.LineUpperPoint2 = new Point(geoPrjFile.MASKING_FIXED3.END1_X_1, geoPrjFile.MASKING_FIXED3.END1_Y_1);

                            maskData3.LineRightPoint1 = new Point(geoPrjFile.MASKING_FIXED3.END2_X_2, geoPrjFile.MASKING_FIXED3.END2_Y_2);
                            maskData3.LineRightPoint2 = new Point(geoPrjFile.MASKING_FIXED3.END1_X_2, geoPrjFile.MASKING_FIXED3.END1_Y_2);

                            maskData3.LineLowerPoint1 = new Point(geoPrjFile.MASKING_FIXED3.END1_X_3, geoPrjFile.MASKING_FIXED3.END1_Y_3);
                            maskData3.LineLowerPoint2 = new Point(geoPrjFile.MASKING_FIXED3.END2_X_3, geoPrjFile.MASKING_FIXED3.END2_Y_3);
                        }
                        else
                        {
                            maskData3.LineLeftPoint1 = new Point(geoPrjFile.MASKING_FIXED3.END2_X_0, geoPrjFile.MASKING_FIXED3.END2_Y_0);
                            maskData3.LineLeftPoint2 = new Point(geoPrjFile.MASKING_FIXED3.END1_X_0, geoPrjFile.MASKING_FIXED3.END1_Y_0);

                            maskData3.LineUpperPoint1 = new Point(geoPrjFile.MASKING_FIXED3.END1_X_1, geoPrjFile.MASKING_FIXED3.END1_Y_1);
                            maskData3.LineUpperPoint2 = new Point(geoPrjFile.MASKING_FIXED3.END2_X_1, geoPrjFile.MASKING_FIXED3.END2_Y_1);

                            maskData3.LineRightPoint1 = new Point(geoPrjFile.MASKING_FIXED3.END1_X_2, geoPrjFile.MASKING_FIXED3.END1_Y_2);
                            maskData3.LineRightPoint2 = new Point(geoPrjFile.MASKING_FIXED3.END2_X_2, geoPrjFile.MASKING_FIXED3.END2_Y_2);

                            maskData3.LineLowerPoint1 = new Point(geoPrjFile.MASKING_FIXED3.END2_X_3, geoPrjFile.MASKING_FIXED3.END2_Y_3);
                            maskData3.LineLowerPoint2 = new Point(geoPrjFile.MASKING_FIXED3.END1_X_3, geoPrjFile.MASKING_FIXED3.END1_Y_3);
                        }

                        var fileNameMask2 = "manual_Mask_old_2.png";
                        MaskDataModel pic2 = new MaskDataModel
                        {
                            zIndex = 0,
                            countIndex = 0,
                            filepath = fileNameMask2,
                            guid = "Default",
                            isEnable = (geoPrjFile.MASKING_SETTING3.ENABLE_FREE != 0),
                            type = 4,
                        };
                        maskData3.MaskList.Add(pic2);

                        var src_mask_bmp_path_2 = dataFolderPath + fileNameMask2;
                        var isPicInvert2 = (geoPrjFile.MASKING_FREE3.INVERSE != 0);
                        // With all three bitmaps open, the innermost block sends sets 1, 2 and 3
                        // to storages PC1, PC2 and PC3 in that order, each as line data followed
                        // by a PNG.
                        using (var output_bmp3 = projController.ExportMaskingDefaultImage(geoPrjFile.MASKING_BITMAP3, src_mask_bmp_path_2, isPicInvert2))
                        {
                            // The warp view size is read once and passed to every PNG export
                            // below, so all three mask PNGs are produced for the same view width
                            // and height.
                            var viewWidth = projController.iiaPjDevice.RmiaPjSetting.WarpViewSize.HorSize;
                            var viewHeight = projController.iiaPjDevice.RmiaPjSetting.WarpViewSize.VerSize;

                            //ライン情報登録##########
                            var info0 = new List<IIALineMaskInfo>();
                            // The segments sent to the projector always use the non-inverted point
                            // order (left and lower END1 to END2, upper and right END2 to END1),
                            // whatever INVERSE holds. Inversion reaches the device only through
                            // the flag passed to ImportMaskLine. isAvailable needs ENABLE_n equal
                            // to 1, so a stored value of 2 leaves that edge off.
                            info0.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED.ENABLE_0 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED.END1_X_0, Y = geoPrjFile.MASKING_FIXED.END1_Y_0 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED.END2_X_0, Y = geoPrjFile.MASKING_FIXED.END2_Y_0 } });
                            info0.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED.ENABLE_1 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED.END2_X_1, Y = geoPrjFile.MASKING_FIXED.END2_Y_1 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED.END1_X_1, Y = geoPrjFile.MASKING_FIXED.END1_Y_1 } });
                            info0.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED.ENABLE_2 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED.END2_X_2, Y = geoPrjFile.MASKING_FIXED.END2_Y_2 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED.END1_X_2, Y = geoPrjFile.MASKING_FIXED.END1_Y_2 } });
                            info0.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED.ENABLE_3 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED.END1_X_3, Y = geoPrjFile.MASKING_FIXED.END1_Y_3 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED.END2_X_3, Y = geoPrjFile.MASKING_FIXED.END2_Y_3 } });
                            // The enable and invert flags passed here are the same values stored
                            // for history slot 0.
                            projController.ImportMaskLine(PjStorageType.PjStorage_PC1, info0, isLinelEnable, isLinelInvert);

                            //PNG画像登録##########
                            var src_mask_bmp_tmp_path = dataFolderPath + "manual_Mask_0.png";
                            // LockBits exposes the bitmap's pixels as 32-bit ARGB. Scan0, Width,
                            // Height and Stride describe that buffer to ExportMaskPng, whose
                            // target path is manual_Mask_0.png in the data folder. Stride is the
                            // byte length of one row and may include padding, so it is passed
                            // separately from Width.
                            var dst_bmp_Data = output_bmp.LockBits(new Rectangle(0, 0, output_bmp.Width, output_bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                            wrapper.ExportMaskPng(
                                dst_bmp_Data.Scan0,
                                dst_bmp_Data.Width,
                                dst_bmp_Data.Height,
                                dst_bmp_Data.Stride,
                                1,
                                1,
                                viewWidth,
                                viewHeight,
                                src_mask_bmp_tmp_path
                            );
                            // The pixels stay locked only while ExportMaskPng runs; UnlockBits has
                            // to come before the bitmap is disposed at the end of its using block.
                            output_bmp.UnlockBits(dst_bmp_Data);
                            // The PNG exported just above goes into PC1, the same storage as set
                            // 1's line data, so line and picture masks for one memory are sent
                            // together.
                            projController.ImportMaskPngFile(PjStorageType.PjStorage_PC1, src_mask_bmp_tmp_path);

                            //ライン情報登録##########
                            var info1 = new List<IIALineMaskInfo>();
                            // Set 2's segments are built exactly as for set 1, but from
                            // MASKING_FIXED2.
                            info1.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED2.ENABLE_0 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED2.END1_X_0, Y = geoPrjFile.MASKING_FIXED2.END1_Y_0 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED2.END2_X_0, Y = geoPrjFile.MASKING_FIXED2.END2_Y_0 } });
                            info1.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED2.ENABLE_1 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED2.END2_X_1, Y = geoPrjFile.MASKING_FIXED2.END2_Y_1 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED2.END1_X_1, Y = geoPrjFile.MASKING_FIXED2.END1_Y_1 } });
                            info1.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED2.ENABLE_2 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED2.END2_X_2, Y = geoPrjFile.MASKING_FIXED2.END2_Y_2 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED2.END1_X_2, Y = geoPrjFile.MASKING_FIXED2.END1_Y_2 } });
                            info1.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED2.ENABLE_3 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED2.END1_X_3, Y = geoPrjFile.MASKING_FIXED2.END1_Y_3 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED2.END2_X_3, Y = geoPrjFile.MASKING_FIXED2.END2_Y_3 } });
                            // Set 2's lines go to PC2 with the flags stored for history slot 1.
                            projController.ImportMaskLine(PjStorageType.PjStorage_PC2, info1, isLinelEnable2, isLinelInvert2);

                            //PNG画像登録##########
                            var src_mask_bmp_tmp_path2 = dataFolderPath + "manual_Mask_1.png";
                            // Same lock, export and unlock sequence as for set 1, targeting
                            // manual_Mask_1.png from the second bitmap.
                            var dst_bmp_Data2 = output_bmp2.LockBits(new Rectangle(0, 0, output_bmp2.Width, output_bmp2.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                            wrapper.ExportMaskPng(
                                dst_bmp_Data2.Scan0,
                                dst_bmp_Data2.Width,
                                dst_bmp_Data2.Height,
                                dst_bmp_Data2.Stride,
                                1,
                                1,
                                viewWidth,
                                viewHeight,
                                src_mask_bmp_tmp_path2
                            );
                            output_bmp2.UnlockBits(dst_bmp_Data2);
                            // Imported into PC2 right after set 2's lines.
                            projController.ImportMaskPngFile(PjStorageType.PjStorage_PC2, src_mask_bmp_tmp_path2);

                            //ライン情報登録##########
                            var info2 = new List<IIALineMaskInfo>();
                            // Set 3's segments come from MASKING_FIXED3, with the same point order
                            // and the same ENABLE_n == 1 rule.
                            info2.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED3.ENABLE_0 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED3.END1_X_0, Y = geoPrjFile.MASKING_FIXED3.END1_Y_0 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED3.END2_X_0, Y = geoPrjFile.MASKING_FIXED3.END2_Y_0 } });
                            info2.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED3.ENABLE_1 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED3.END2_X_1, Y = geoPrjFile.MASKING_FIXED3.END2_Y_1 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED3.END1_X_1, Y = geoPrjFile.MASKING_FIXED3.END1_Y_1 } });
                            info2.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED3.ENABLE_2 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED3.END2_X_2, Y = geoPrjFile.MASKING_FIXED3.END2_Y_2 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED3.END1_X_2, Y = geoPrjFile.MASKING_FIXED3.END1_Y_2 } });
                            info2.Add(new IIALineMaskInfo() { isAvailable = geoPrjFile.MASKING_FIXED3.ENABLE_3 == 1, StartPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED3.END1_X_3, Y = geoPrjFile.MASKING_FIXED3.END1_Y_3 }, EndPos = new RmiaPosition2D() { X = geoPrjFile.MASKING_FIXED3.END2_X_3, Y = geoPrjFile.MASKING_FIXED3.END2_Y_3 } });
                            // Set 3's lines go to PC3 with the flags stored for history slot 2.
                            projController.ImportMaskLine(PjStorageType.PjStorage_PC3, info2, isLinelEnable3, isLinelInvert3);

                            //PNG画像登録##########
                            var src_mask_bmp_tmp_path3 = dataFolderPath + "manual_Mask_2.png";
                            // The third lock and export targets manual_Mask_2.png; these temporary
                            // PNG names differ from the manual_Mask_old_N.png names stored in
                            // history.
                            var dst_bmp_Data3 = output_bmp3.LockBits(new Rectangle(0, 0, output_bmp3.Width, output_bmp3.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                            wrapper.ExportMaskPng(
                                dst_bmp_Data3.Scan0,
                                dst_bmp_Data3.Width,
                                dst_bmp_Data3.Height,
                                dst_bmp_Data3.Stride,
                                1,
                                1,
                                viewWidth,
                                viewHeight,
                                src_mask_bmp_tmp_path3
                            );
                            output_bmp3.UnlockBits(dst_bmp_Data3);
                            // Set 3's PNG goes to PC3, completing all three storages before the
                            // memory selection is sent.
                            projController.ImportMaskPngFile(PjStorageType.PjStorage_PC3, src_mask_bmp_tmp_path3);

                            // どれを使うか保存
                            projController.SetMaskingSaveIn(0); //問い合わせしておくと編集できる
                            // The order matters: 0 is sent first and cm_type second. With cm_type
                            // 0 both calls send 0, matching masking being disabled. With cm_type 3
                            // the device ends on memory 3 while MaskSaveInIndex stores 2, because
                            // the device value is one-based and the history index is zero-based.
                            projController.SetMaskingSaveIn(cm_type); //指定したメモリで有効にする
                        }
                    }
                }
            }

            return ret;
        }
    }
}
