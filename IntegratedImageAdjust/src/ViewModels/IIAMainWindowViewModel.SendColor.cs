/*
 * Copies a saved color-matching setup from a project file entry onto a projector. Each value is
 * written into that projector's manual color state and also sent to its controller. The projector
 * object and its controller are looked up by device id, and the method stops early if either is
 * missing. The mode is applied first, then the reset mode, then the 3-color and 7-color tables.
 * Measured and target data follow only when the projector's color mode list offers MEASURED. Every
 * path returns 0.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using System.Collections.Generic;

namespace LorviZa.ViewModels
{
    public partial class IIAMainWindowViewModel : BasePageViewModel
    {
        /// <summary>
        /// Fills manual from geoPrjFile.COLOR_MATCHING and pushes the same numbers through
        /// controller.SetColors, one call per color entry, so the stored state and the device
        /// receive matching values.
        /// </summary>
        private int SendColorToProjector(string deviceId, PrjsListItem geoPrjFile)
        {
            int result = 0;
            // The as cast leaves controller null if the registered controller is not a
            // ProjectorController, and the guard below then stops the method.
            var controller = ProjectManager.GetInstance().GetController(deviceId) as ProjectorController;

            // Stored integers are divided by this to get the model's fractional values, so 313
            // becomes 0.313. The controller still receives the raw integer.
            const double coordScale = 1000.0;
            const string colorMatching = "COLOR MATCHING";
            const string colors3 = "COLOR MATCHING-3COLORS";
            const string colors7 = "COLOR MATCHING-7COLORS";
            // Both prefixes end in a space so that appending a color name gives item names such as
            // "COLOR MATCHING-MEASURED MODE-MEASURED DATA BLACK".
            const string measuredData = "COLOR MATCHING-MEASURED MODE-MEASURED DATA ";
            const string targetData = "COLOR MATCHING-MEASURED MODE-TARGET DATA ";

            var projector = global::IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;
            // Both objects are needed because values go to the projector's AdjustInfo and to the
            // controller. If either is null, nothing is written or sent and 0 is returned.
            if (projector == null || controller == null)
            {
                return result;
            }

            // Read once here and used only to decide whether target luminance values are scaled.
            int displayDevice = controller.iiaPjDevice.RmiaModelInfo.DisplayDevice;
            List<IIAPjCmdValueSet> colorModes = controller.GetColorModeList();
            bool supportsMeasured = false;
            // The match is exact and case-sensitive against each mode's valueName, and the loop
            // stops at the first hit. This flag alone decides whether the measured and target
            // sections run.
            foreach (var colorMode in colorModes)
            {
                if ("MEASURED".Equals(colorMode.valueName))
                {
                    supportsMeasured = true;
                    break;
                }
            }

            // matching is the saved source, and manual is the projector's live state that each
            // section below overwrites.
            var matching = geoPrjFile.COLOR_MATCHING;
            var manual = projector.AdjustInfo.ManualColor;

            // Clamp the saved mode to the modes this projector offers.
            if (matching.ColorMatchingMode > colorModes.Count - 1)
            {
                // With three modes offered, a saved mode of 5 becomes 2 (Count - 1). A saved mode
                // within range is kept unchanged.
                manual.Mode = colorModes.Count - 1;
            }
            else
            {
                manual.Mode = matching.ColorMatchingMode;
            }
            // The mode is sent before any color values, using the clamped value rather than the
            // saved one.
            controller.SetColorMatchingMode(manual.Mode);

            // When reset is not supported, manual.ResetMode keeps its previous value and no reset
            // command is sent.
            if (controller.IsSupportColorMatchingReset())
            {
                manual.ResetMode = matching.ColorMatchingResetMode;
                controller.SetColorResetMode(manual.ResetMode);
            }

            // 3 colors
            manual.ColorData3.RedR = matching.Color3_1_1;
            manual.ColorData3.RedG = matching.Color3_1_2;
            manual.ColorData3.RedB = matching.Color3_1_3;
            // For each primary, suffix _1, _2 and _3 fill the R, G and B fields and are sent in
            // that order as a three-element value array. The item name is the group name plus a
            // color suffix.
            controller.SetColors(colors3, colors3 + "-RED", CreateColorValues(matching.Color3_1_1, matching.Color3_1_2, matching.Color3_1_3));

            manual.ColorData3.GreenR = matching.Color3_2_1;
            manual.ColorData3.GreenG = matching.Color3_2_2;
            manual.ColorData3.GreenB = matching.Color3_2_3;
            controller.SetColors(colors3, colors3 + "-GREEN", CreateColorValues(matching.Color3_2_1, matching.Color3_2_2, matching.Color3_2_3));

            manual.ColorData3.BlueR = matching.Color3_3_1;
            manual.ColorData3.BlueG = matching.Color3_3_2;
            manual.ColorData3.BlueB = matching.Color3_3_3;
            controller.SetColors(colors3, colors3 + "-BLUE", CreateColorValues(matching.Color3_3_1, matching.Color3_3_2, matching.Color3_3_3));

            // White is a single value, so the array sent has one element. Without support,
            // ColorData3.White is left as it was.
            if (controller.IsSupport3ColorsWhite())
            {
                manual.ColorData3.White = matching.Color3_4_1;
                controller.SetColors(colors3, colors3 + "-WHITE", CreateColorValues(matching.Color3_4_1));
            }

            // 7 colors
            manual.ColorData7.RedR = matching.Color7_1_1;
            manual.ColorData7.RedG = matching.Color7_1_2;
            manual.ColorData7.RedB = matching.Color7_1_3;
            // The 7-color table follows the same pattern for seven entries. The first index of
            // Color7_n_* runs red, green, blue, cyan, magenta, yellow, white.
            controller.SetColors(colors7, colors7 + "-RED", CreateColorValues(matching.Color7_1_1, matching.Color7_1_2, matching.Color7_1_3));

            manual.ColorData7.GreenR = matching.Color7_2_1;
            manual.ColorData7.GreenG = matching.Color7_2_2;
            manual.ColorData7.GreenB = matching.Color7_2_3;
            controller.SetColors(colors7, colors7 + "-GREEN", CreateColorValues(matching.Color7_2_1, matching.Color7_2_2, matching.Color7_2_3));

            manual.ColorData7.BlueR = matching.Color7_3_1;
            manual.ColorData7.BlueG = matching.Color7_3_2;
            manual.ColorData7.BlueB = matching.Color7_3_3;
            controller.SetColors(colors7, colors7 + "-BLUE", CreateColorValues(matching.Color7_3_1, matching.Color7_3_2, matching.Color7_3_3));

            manual.ColorData7.CyanR = matching.Color7_4_1;
            manual.ColorData7.CyanG = matching.Color7_4_2;
            manual.ColorData7.CyanB = matching.Color7_4_3;
            controller.SetColors(colors7, colors7 + "-CYAN", CreateColorValues(matching.Color7_4_1, matching.Color7_4_2, matching.Color7_4_3));

            manual.ColorData7.MagentaR = matching.Color7_5_1;
            manual.ColorData7.MagentaG = matching.Color7_5_2;
            manual.ColorData7.MagentaB = matching.Color7_5_3;
            controller.SetColors(colors7, colors7 + "-MAGENTA", CreateColorValues(matching.Color7_5_1, matching.Color7_5_2, matching.Color7_5_3));

            manual.ColorData7.YellowR = matching.Color7_6_1;
            manual.ColorData7.YellowG = matching.Color7_6_2;
            manual.ColorData7.YellowB = matching.Color7_6_3;
            controller.SetColors(colors7, colors7 + "-YELLOW", CreateColorValues(matching.Color7_6_1, matching.Color7_6_2, matching.Color7_6_3));

            manual.ColorData7.WhiteR = matching.Color7_7_1;
            manual.ColorData7.WhiteG = matching.Color7_7_2;
            manual.ColorData7.WhiteB = matching.Color7_7_3;
            controller.SetColors(colors7, colors7 + "-WHITE", CreateColorValues(matching.Color7_7_1, matching.Color7_7_2, matching.Color7_7_3));

            // Projectors without a MEASURED mode end here, so manual.Measure keeps its earlier
            // measured and target data.
            if (!supportsMeasured)
            {
                return result;
            }

            // Measured data
            var measure = manual.Measure.MeasureData;
            // Suffix _1 is a luminance stored as is, while _2 and _3 are coordinates divided by
            // coordScale. For example, 1200, 313 and 329 become 1200, 0.313 and 0.329 in the
            // model, but 1200, 313 and 329 are sent.
            measure.BlackY = matching.MesuredColor_1_1;
            measure.BlackCoordX = matching.MesuredColor_1_2 / coordScale;
            measure.BlackCoordY = matching.MesuredColor_1_3 / coordScale;
            // Measured and target items use the plain "COLOR MATCHING" group rather than the
            // 3-color or 7-color group.
            controller.SetColors(colorMatching, measuredData + "BLACK", CreateColorValues(matching.MesuredColor_1_1, matching.MesuredColor_1_2, matching.MesuredColor_1_3));

            measure.RedY = matching.MesuredColor_2_1;
            measure.RedCoordX = matching.MesuredColor_2_2 / coordScale;
            measure.RedCoordY = matching.MesuredColor_2_3 / coordScale;
            controller.SetColors(colorMatching, measuredData + "RED", CreateColorValues(matching.MesuredColor_2_1, matching.MesuredColor_2_2, matching.MesuredColor_2_3));

            measure.GreenY = matching.MesuredColor_3_1;
            measure.GreenCoordX = matching.MesuredColor_3_2 / coordScale;
            measure.GreenCoordY = matching.MesuredColor_3_3 / coordScale;
            controller.SetColors(colorMatching, measuredData + "GREEN", CreateColorValues(matching.MesuredColor_3_1, matching.MesuredColor_3_2, matching.MesuredColor_3_3));

            measure.BlueY = matching.MesuredColor_4_1;
            measure.BlueCoordX = matching.MesuredColor_4_2 / coordScale;
            measure.BlueCoordY = matching.MesuredColor_4_3 / coordScale;
            controller.SetColors(colorMatching, measuredData + "BLUE", CreateColorValues(matching.MesuredColor_4_1, matching.MesuredColor_4_2, matching.MesuredColor_4_3));

            measure.WhiteY = matching.MesuredColor_5_1;
            measure.WhiteCoordX = matching.MesuredColor_5_2 / coordScale;
            measure.WhiteCoordY = matching.MesuredColor_5_3 / coordScale;
            controller.SetColors(colorMatching, measuredData + "WHITE", CreateColorValues(matching.MesuredColor_5_1, matching.MesuredColor_5_2, matching.MesuredColor_5_3));

            // Target data; the luminance value is scaled only for display device type 1.
            var target = manual.Measure.TarData;
            // For display device 1 a target level of 500 is stored as 0.5, and for other devices
            // it is stored as 500. Coordinates are always divided, and the controller always gets
            // raw values.
            bool scaleTargetLevel = displayDevice == 1;

            target.RedG = scaleTargetLevel ? matching.TargetColor_1_1 / coordScale : matching.TargetColor_1_1;
            target.RedCoordX = matching.TargetColor_1_2 / coordScale;
            target.RedCoordY = matching.TargetColor_1_3 / coordScale;
            // Target data has seven entries in the 7-color order, with no black entry, unlike the
            // measured data.
            controller.SetColors(colorMatching, targetData + "RED", CreateColorValues(matching.TargetColor_1_1, matching.TargetColor_1_2, matching.TargetColor_1_3));

            target.GreenG = scaleTargetLevel ? matching.TargetColor_2_1 / coordScale : matching.TargetColor_2_1;
            target.GreenCoordX = matching.TargetColor_2_2 / coordScale;
            target.GreenCoordY = matching.TargetColor_2_3 / coordScale;
            controller.SetColors(colorMatching, targetData + "GREEN", CreateColorValues(matching.TargetColor_2_1, matching.TargetColor_2_2, matching.TargetColor_2_3));

            target.BlueG = scaleTargetLevel ? matching.TargetColor_3_1 / coordScale : matching.TargetColor_3_1;
            target.BlueCoordX = matching.TargetColor_3_2 / coordScale;
            target.BlueCoordY = matching.TargetColor_3_3 / coordScale;
            controller.SetColors(colorMatching, targetData + "BLUE", CreateColorValues(matching.TargetColor_3_1, matching.TargetColor_3_2, matching.TargetColor_3_3));

            target.CyanG = scaleTargetLevel ? matching.TargetColor_4_1 / coordScale : matching.TargetColor_4_1;
            target.CyanCoordX = matching.TargetColor_4_2 / coordScale;
            target.CyanCoordY = matching.TargetColor_4_3 / coordScale;
            controller.SetColors(colorMatching, targetData + "CYAN", CreateColorValues(matching.TargetColor_4_1, matching.TargetColor_4_2, matching.TargetColor_4_3));

            target.MagentaG = scaleTargetLevel ? matching.TargetColor_5_1 / coordScale : matching.TargetColor_5_1;
            target.MagentaCoordX = matching.TargetColor_5_2 / coordScale;
            target.MagentaCoordY = matching.TargetColor_5_3 / coordScale;
            controller.SetColors(colorMatching, targetData + "MAGENTA", CreateColorValues(matching.TargetColor_5_1, matching.TargetColor_5_2, matching.TargetColor_5_3));

            target.YellowG = scaleTargetLevel ? matching.TargetColor_6_1 / coordScale : matching.TargetColor_6_1;
            target.YellowCoordX = matching.TargetColor_6_2 / coordScale;
            target.YellowCoordY = matching.TargetColor_6_3 / coordScale;
            controller.SetColors(colorMatching, targetData + "YELLOW", CreateColorValues(matching.TargetColor_6_1, matching.TargetColor_6_2, matching.TargetColor_6_3));

            target.WhiteG = scaleTargetLevel ? matching.TargetColor_7_1 / coordScale : matching.TargetColor_7_1;
            target.WhiteCoordX = matching.TargetColor_7_2 / coordScale;
            target.WhiteCoordY = matching.TargetColor_7_3 / coordScale;
            controller.SetColors(colorMatching, targetData + "WHITE", CreateColorValues(matching.TargetColor_7_1, matching.TargetColor_7_2, matching.TargetColor_7_3));

            // result is never reassigned, so the caller receives 0 whether or not the measured
            // section ran.
            return result;
        }

        /// <summary>
        /// Wraps each argument in order as one IIAPjCmdValueSetOther with Type 1, so (10, 20, 30)
        /// gives three entries holding 10, 20 and 30. No arguments give an empty array.
        /// </summary>
        private static IIAPjCmdValueSetOther[] CreateColorValues(params int[] values)
        {
            var colorValues = new IIAPjCmdValueSetOther[values.Length];
            for (int index = 0; index < values.Length; index++)
            {
                colorValues[index] = new IIAPjCmdValueSetOther { Type = 1, Value = values[index] };
            }
            return colorValues;
        }
    }
}
