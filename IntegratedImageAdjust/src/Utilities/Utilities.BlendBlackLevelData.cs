/*
 * Reads a projector's edge-blending and black-level settings into a PjEdgeBlendingAdjustData, for
 * all four sides or only the side picked by reloadRoundType. First it decides whether the
 * black-level area is linked, from the projector's own area flag or, when the projector lacks that
 * setting, from the device's model info. With the area setting supported, the projector is
 * switched to the opposite area value, read, paused for, switched back and read again; the first
 * read fills one of the two per-side field sets (plain or UnLink) and the second read fills the
 * other. Without it, a single read fills both sets with the same values. Gamma comes either from a
 * separate user-gamma query applied to every side or from the geometry read. The target object is
 * changed in place and nothing is returned.
 */
using System.Threading;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Common.CommonEnum;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        /// <summary>
        /// Fills _ebAdjustData in place from the projector behind pjController, making several
        /// synchronous command round trips. reloadRoundType defaults to ALL, which refreshes gamma
        /// and locations for every side. LeftFrame, UpperFrame, RightFrame or LowerFrame refresh
        /// only that side's gamma and location values. ControlMode, Marker, BlackLevelArea and the
        /// bright inside and outside values are written whichever value is passed. pjController and
        /// its EdgeBlendingController are dereferenced with no null check.
        /// </summary>
        public static void GetIIARmiaGeoEBBLMaunalData(PjEdgeBlendingAdjustData _ebAdjustData, ProjectorController pjController, EdgeBlendingFrameType reloadRoundType = EdgeBlendingFrameType.ALL)
        {
            // Flow:
            // 1. Query whether the projector supports the black level area setting
            // 2. Determine Black Level Area Source & Determine BL Area linked or un-linked
            // 3. Send (Set) the other BL Area before querying the data
            // 4. Get whole list of BLACK LEVEL AREA modes
            // 5. Set Black Level Area data to UI (on/off base on option set: linked or un-linked BL Area)

            #region Compatibility - ease of integration
            if (_ebAdjustData.EbLocationL == null) _ebAdjustData.EbLocationL = new EdgeBlendingLocation();
            // With the line above, these checks make sure all four edge-blending location objects
            // exist, so the != null guards on EbLocationL/T/R/B further down always pass. The
            // BlLocation objects get no such setup: a null BlLocation side is skipped by its
            // guard, and that side's black-level values are not written at all.
            if (_ebAdjustData.EbLocationT == null) _ebAdjustData.EbLocationT = new EdgeBlendingLocation();
            if (_ebAdjustData.EbLocationR == null) _ebAdjustData.EbLocationR = new EdgeBlendingLocation();
            if (_ebAdjustData.EbLocationB == null) _ebAdjustData.EbLocationB = new EdgeBlendingLocation();
            #endregion
            // The starting value of isSupportProjectorRmiaEBBL is always replaced on the next
            // assignment. The default of true for isBlackLevelAreaLinked survives only when the
            // projector lacks area support and iiaPjDevice is null, so in that case the code
            // treats the area as linked.
            bool isSupportProjectorRmiaEBBL = true;
            bool isBlackLevelAreaLinked = true;
            
            // This single support query steers the rest of the method: whether the projector's
            // area is switched and switched back, whether a second read happens, and whether one
            // read fills both field sets or each read fills only one.
            isSupportProjectorRmiaEBBL = pjController.EdgeBlendingController.IsSupportProjectorEBBL_BLACK_LEVEL_AREA();
            if (isSupportProjectorRmiaEBBL)
            {
                // determine black level area option from projector 
                int geoBlackLevelAreaFlag = 0;
                // The projector reports its current area as an integer flag, and any non-zero
                // value counts as linked. For example, a flag of 0 gives unlinked and a flag of 1
                // gives linked. This flag also decides which value is sent for the temporary
                // switch below and which value is sent back when the switch is undone.
                pjController.EdgeBlendingController.GetProjectorEBBLAreaCmd(ref geoBlackLevelAreaFlag);
                isBlackLevelAreaLinked = geoBlackLevelAreaFlag != 0;
            }
            else
            {
                // determine black level area option from RMIA defined
                if (null != pjController.iiaPjDevice)
                {
                    // Only a BlkLevelGeoLinked value of 2 means unlinked here; 0, 1 or any other
                    // value counts as linked. In this path the projector is never switched, so the
                    // value only decides the defaults; both field sets still get the same data
                    // below.
                    isBlackLevelAreaLinked = pjController.iiaPjDevice.RmiaModelInfo.BlkLevelGeoLinked != 2;
                }
            }

            // This instance is replaced by the read that follows. When the area setting is
            // supported, that read comes right after a send of 0 for a linked projector or 1 for
            // an unlinked one. The revert near the end then sends 1 or 0 respectively, so the
            // first read reflects the opposite area and the second read reflects the original one.
            RmiaGeoEBBLMaunalTag ebDataTag = new RmiaGeoEBBLMaunalTag();

            // Send set the other Black Level Area
            if (isSupportProjectorRmiaEBBL)
            {
                // Let projector process the other black level area first.
                pjController.EdgeBlendingController.SendProjectorEBBLAreaCmd(isBlackLevelAreaLinked ? 0 : 1, null);
            }
            
            // Get Geo Data From Projector
            ebDataTag = pjController.EdgeBlendingController.GetProjectorRmiaGeoEBBLMaunalInfoCmd();

            /* Gamma */
            #region Fetch UserGamma Isactur apart from EB-Inf
            _ebAdjustData.IsUserCurveActive = pjController.EdgeBlendingController.IsSupportProjectorEBBL_BLACK_USER_GAMMA();
            // IsUserCurveActive is set from the support query alone. When it is true, one
            // user-gamma value is applied to all four sides and reloadRoundType is ignored for
            // gamma, so a single-side reload still rewrites every side's gamma. The gamma values
            // in the geometry read are then not used.
            if (_ebAdjustData.IsUserCurveActive)
            {                
                // User gamma is loaded separately from another location.
                int ubyUserGammaValue = 0;
                // The raw value is divided by 100.0, so fractions survive, and a result of zero is
                // replaced by 1.0. For example, 220 becomes 2.2 on every side, 85 becomes 0.85,
                // and 0 becomes 1.0 rather than a zero gamma.
                pjController.EdgeBlendingController.GetEdgeBlendingUserGammaCmd(ref ubyUserGammaValue);

                // All sides use the same user gamma data.
                _ebAdjustData.EbGamma.GammaL = ubyUserGammaValue / 100.0 == 0 ? 1.0 : ubyUserGammaValue / 100.0;
                _ebAdjustData.EbGamma.GammaR = ubyUserGammaValue / 100.0 == 0 ? 1.0 : ubyUserGammaValue / 100.0;
                _ebAdjustData.EbGamma.GammaT = ubyUserGammaValue / 100.0 == 0 ? 1.0 : ubyUserGammaValue / 100.0;
                _ebAdjustData.EbGamma.GammaB = ubyUserGammaValue / 100.0 == 0 ? 1.0 : ubyUserGammaValue / 100.0;
            }
            #endregion
            else
            {
                // Each case writes only its own side, so in a single-side reload the other three
                // gamma values keep whatever the object already held. There is no default branch:
                // a reloadRoundType outside these five values leaves all four gamma values
                // untouched.
                switch (reloadRoundType)
                {
                    case EdgeBlendingFrameType.ALL:
                        // The same scaling as the user-gamma path, applied per side. For example,
                        // GAMMA_LEFT 180 gives GammaL 1.8, GAMMA_UPPER 0 gives GammaT 1.0, and
                        // GAMMA_LOWER 250 gives GammaB 2.5.
                        _ebAdjustData.EbGamma.GammaL = ebDataTag.EBGammaDataTag.GAMMA_LEFT / 100.0 == 0 ? 1.0 : ebDataTag.EBGammaDataTag.GAMMA_LEFT / 100.0;
                        _ebAdjustData.EbGamma.GammaR = ebDataTag.EBGammaDataTag.GAMMA_RIGHT / 100.0 == 0 ? 1.0 : ebDataTag.EBGammaDataTag.GAMMA_RIGHT / 100.0;
                        _ebAdjustData.EbGamma.GammaT = ebDataTag.EBGammaDataTag.GAMMA_UPPER / 100.0 == 0 ? 1.0 : ebDataTag.EBGammaDataTag.GAMMA_UPPER / 100.0;
                        _ebAdjustData.EbGamma.GammaB = ebDataTag.EBGammaDataTag.GAMMA_LOWER / 100.0 == 0 ? 1.0 : ebDataTag.EBGammaDataTag.GAMMA_LOWER / 100.0;
                        break;
                    case EdgeBlendingFrameType.LeftFrame:
                        _ebAdjustData.EbGamma.GammaL = ebDataTag.EBGammaDataTag.GAMMA_LEFT / 100.0 == 0 ? 1.0 : ebDataTag.EBGammaDataTag.GAMMA_LEFT / 100.0;
                        break;
                    case EdgeBlendingFrameType.UpperFrame:
                        _ebAdjustData.EbGamma.GammaT = ebDataTag.EBGammaDataTag.GAMMA_UPPER / 100.0 == 0 ? 1.0 : ebDataTag.EBGammaDataTag.GAMMA_UPPER / 100.0;
                        break;
                    case EdgeBlendingFrameType.RightFrame:
                        _ebAdjustData.EbGamma.GammaR = ebDataTag.EBGammaDataTag.GAMMA_RIGHT / 100.0 == 0 ? 1.0 : ebDataTag.EBGammaDataTag.GAMMA_RIGHT / 100.0;
                        break;
                    case EdgeBlendingFrameType.LowerFrame:
                        _ebAdjustData.EbGamma.GammaB = ebDataTag.EBGammaDataTag.GAMMA_LOWER / 100.0 == 0 ? 1.0 : ebDataTag.EBGammaDataTag.GAMMA_LOWER / 100.0;
                        break;
                }
            }


            // Setting
            _ebAdjustData.EbSetting.ControlMode = ebDataTag.EBSettingTag.ControlMode;
            // Any non-zero Marker value becomes true. BlackLevelArea taken here comes from the
            // read made after the temporary switch; when the area setting is supported, it is
            // overwritten later by the second read, so the caller ends up with the original area.
            _ebAdjustData.EbSetting.Marker = ebDataTag.EBSettingTag.Marker == 0 ? false : true;
            _ebAdjustData.EbSetting.BlackLevelArea = ebDataTag.EBSettingTag.BlackLevelArea;

            // Location - EB Locations & Black Level Locations
            #region LEFT-LEFT
            if (_ebAdjustData.EbLocationL != null)
            {
                /// Shared Module Settings
                if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.LeftFrame == reloadRoundType)
                {
                    // The reported WIDTH is stored in End as is; no start-plus-width sum is
                    // computed. InterLocked and Color come from the black-level tag rather than
                    // the edge-blending tag. These shared values are written only in this first
                    // pass, so they reflect the read taken while the area was switched.
                    _ebAdjustData.EbLocationL.Enable = ebDataTag.EBLocationTag.LEFT.ENABLE == 0 ? false : true;
                    _ebAdjustData.EbLocationL.Start = ebDataTag.EBLocationTag.LEFT.START;
                    _ebAdjustData.EbLocationL.End = ebDataTag.EBLocationTag.LEFT.WIDTH;
                    _ebAdjustData.EbLocationL.InterLocked = ebDataTag.BLLocationTag.LEFT.INTERLOCKED;
                    _ebAdjustData.EbLocationL.Color = ebDataTag.BLLocationTag.LEFT.COLOR.ToString();
                    // With the area setting supported, this read was taken in the opposite area. A
                    // linked projector's values therefore go to the UnLink fields, and an unlinked
                    // projector's values go to the plain fields. The second pass after the revert
                    // writes the other pair, so after both passes each pair holds the data of its
                    // own area.
                    if (isSupportProjectorRmiaEBBL)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.EbLocationL.OutsideAreaUnLink = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationL.KeystoneAreaUnLink = ebDataTag.BLLocationTag.LEFT.KEYSTONEAREA;
                        }
                        else
                        {
                            _ebAdjustData.EbLocationL.OutsideArea = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationL.KeystoneArea = ebDataTag.BLLocationTag.LEFT.KEYSTONEAREA;
                        }
                    }
                    else if (!isSupportProjectorRmiaEBBL)
                    {
                        // With no area support there is only one read, so the same border width
                        // and keystone area are copied into both the plain and the UnLink fields.
                        // Either pair then holds valid data, whatever the linked flag says.
                        _ebAdjustData.EbLocationL.OutsideArea = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                        _ebAdjustData.EbLocationL.KeystoneArea = ebDataTag.BLLocationTag.LEFT.KEYSTONEAREA;
                        _ebAdjustData.EbLocationL.OutsideAreaUnLink = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                        _ebAdjustData.EbLocationL.KeystoneAreaUnLink = ebDataTag.BLLocationTag.LEFT.KEYSTONEAREA;
                    }
                }
                /// Shared Module End
            }
            #endregion
            #region UPPER-MIDDLE
            if (_ebAdjustData.EbLocationT != null)
            {
                /// Shared Module Settings
                if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.UpperFrame == reloadRoundType)
                {
                    // Same steps as the left side, taken from UPPER and gated on ALL or
                    // UpperFrame; End again receives the reported WIDTH unchanged.
                    _ebAdjustData.EbLocationT.Enable = ebDataTag.EBLocationTag.UPPER.ENABLE == 0 ? false : true;
                    _ebAdjustData.EbLocationT.Start = ebDataTag.EBLocationTag.UPPER.START;
                    _ebAdjustData.EbLocationT.End = ebDataTag.EBLocationTag.UPPER.WIDTH;
                    _ebAdjustData.EbLocationT.InterLocked = ebDataTag.BLLocationTag.UPPER.INTERLOCKED;
                    _ebAdjustData.EbLocationT.Color = ebDataTag.BLLocationTag.UPPER.COLOR.ToString();
                    if (isSupportProjectorRmiaEBBL)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.EbLocationT.OutsideAreaUnLink = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationT.KeystoneAreaUnLink = ebDataTag.BLLocationTag.UPPER.KEYSTONEAREA;
                        }
                        else
                        {
                            _ebAdjustData.EbLocationT.OutsideArea = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationT.KeystoneArea = ebDataTag.BLLocationTag.UPPER.KEYSTONEAREA;
                        }
                    }
                    else if (!isSupportProjectorRmiaEBBL)
                    {
                        _ebAdjustData.EbLocationT.OutsideArea = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                        _ebAdjustData.EbLocationT.KeystoneArea = ebDataTag.BLLocationTag.UPPER.KEYSTONEAREA;
                        _ebAdjustData.EbLocationT.OutsideAreaUnLink = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                        _ebAdjustData.EbLocationT.KeystoneAreaUnLink = ebDataTag.BLLocationTag.UPPER.KEYSTONEAREA;
                    }
                }
                /// Shared Module End
            }
            #endregion
            #region RIGHT-RIGHT
            if (_ebAdjustData.EbLocationR != null)
            {
                /// Shared Module Settings
                if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.RightFrame == reloadRoundType)
                {
                    // Same steps as the left side, taken from RIGHT and gated on ALL or
                    // RightFrame.
                    _ebAdjustData.EbLocationR.Enable = ebDataTag.EBLocationTag.RIGHT.ENABLE == 0 ? false : true;
                    _ebAdjustData.EbLocationR.Start = ebDataTag.EBLocationTag.RIGHT.START;
                    _ebAdjustData.EbLocationR.End = ebDataTag.EBLocationTag.RIGHT.WIDTH;
                    _ebAdjustData.EbLocationR.InterLocked = ebDataTag.BLLocationTag.RIGHT.INTERLOCKED;
                    _ebAdjustData.EbLocationR.Color = ebDataTag.BLLocationTag.RIGHT.COLOR.ToString();
                    if (isSupportProjectorRmiaEBBL)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.EbLocationR.OutsideAreaUnLink = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationR.KeystoneAreaUnLink = ebDataTag.BLLocationTag.RIGHT.KEYSTONEAREA;
                        }
                        else
                        {
                            _ebAdjustData.EbLocationR.OutsideArea = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationR.KeystoneArea = ebDataTag.BLLocationTag.RIGHT.KEYSTONEAREA;
                        }
                    }
                    else if (!isSupportProjectorRmiaEBBL)
                    {
                        _ebAdjustData.EbLocationR.OutsideArea = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                        _ebAdjustData.EbLocationR.KeystoneArea = ebDataTag.BLLocationTag.RIGHT.KEYSTONEAREA;
                        _ebAdjustData.EbLocationR.OutsideAreaUnLink = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                        _ebAdjustData.EbLocationR.KeystoneAreaUnLink = ebDataTag.BLLocationTag.RIGHT.KEYSTONEAREA;
                    }
                }
                /// Shared Module End
            }
            #endregion
            #region LOWER-BOTTOM
            if (_ebAdjustData.EbLocationB != null)
            {
                /// Shared Module Settings
                if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.LowerFrame == reloadRoundType)
                {
                    // Same steps as the left side, taken from LOWER and gated on ALL or
                    // LowerFrame.
                    _ebAdjustData.EbLocationB.Enable = ebDataTag.EBLocationTag.LOWER.ENABLE == 0 ? false : true;
                    _ebAdjustData.EbLocationB.Start = ebDataTag.EBLocationTag.LOWER.START;
                    _ebAdjustData.EbLocationB.End = ebDataTag.EBLocationTag.LOWER.WIDTH;
                    _ebAdjustData.EbLocationB.InterLocked = ebDataTag.BLLocationTag.LOWER.INTERLOCKED;
                    _ebAdjustData.EbLocationB.Color = ebDataTag.BLLocationTag.LOWER.COLOR.ToString();
                    if (isSupportProjectorRmiaEBBL)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.EbLocationB.OutsideAreaUnLink = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationB.KeystoneAreaUnLink = ebDataTag.BLLocationTag.LOWER.KEYSTONEAREA;
                        }
                        else
                        {
                            _ebAdjustData.EbLocationB.OutsideArea = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationB.KeystoneArea = ebDataTag.BLLocationTag.LOWER.KEYSTONEAREA;
                        }
                    }
                    else if (!isSupportProjectorRmiaEBBL)
                    {
                        _ebAdjustData.EbLocationB.OutsideArea = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                        _ebAdjustData.EbLocationB.KeystoneArea = ebDataTag.BLLocationTag.LOWER.KEYSTONEAREA;
                        _ebAdjustData.EbLocationB.OutsideAreaUnLink = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                        _ebAdjustData.EbLocationB.KeystoneAreaUnLink = ebDataTag.BLLocationTag.LOWER.KEYSTONEAREA;
                    }
                }
                /// Shared Module End
            }
            #endregion

            /* Bright Inside & Outside - Constants */
            _ebAdjustData.EbBrightInside.InterLocked = ebDataTag.EBBrightInsideTag.INTERLOCKED;
            // RgbToLong combines the three channels into one long, and the color is stored as that
            // number's decimal string. In this first pass the inside and outside values are always
            // written, even when the combined value is zero. They are not gated by
            // reloadRoundType.
            long EbBrightInside = RgbToLong(ebDataTag.EBBrightInsideTag.COLOR.R, ebDataTag.EBBrightInsideTag.COLOR.G, ebDataTag.EBBrightInsideTag.COLOR.B);
            _ebAdjustData.EbBrightInside.Color = EbBrightInside.ToString();
            long EbBrightOutside = RgbToLong(ebDataTag.EBBrightOutsideTag.COLOR.R, ebDataTag.EBBrightOutsideTag.COLOR.G, ebDataTag.EBBrightOutsideTag.COLOR.B);
            _ebAdjustData.EbBrightOutside.Color = EbBrightOutside.ToString();
            _ebAdjustData.EbBrightOutside.InterLocked = ebDataTag.EBBrightOutsideTag.INTERLOCKED;

            // Location - Black Level Locations
            #region LEFT-LEFT
            if (_ebAdjustData.BlLocationL != null)
            {
                /// Shared Module Settings
                if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.LeftFrame == reloadRoundType)
                {
                    // A null BlLocation side is skipped without creating it. Only InterLocked and
                    // Color are shared between the two sets. FreeShape, BlackBorderWidth,
                    // AdjustmentPoints and Points are split into plain and UnLink fields by the
                    // same linked/opposite-area rule as the edge-blending locations.
                    _ebAdjustData.BlLocationL.InterLocked = ebDataTag.BLLocationTag.LEFT.INTERLOCKED;
                    _ebAdjustData.BlLocationL.Color = ebDataTag.BLLocationTag.LEFT.COLOR.ToString();
                    if (isSupportProjectorRmiaEBBL)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.BlLocationL.FreeShapeUnLink = ebDataTag.BLLocationTag.LEFT.FREESHAPE;
                            _ebAdjustData.BlLocationL.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationL.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.LEFT.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationL.PointsUnLink = ebDataTag.BLLocationTag.LEFT.POINT;
                        }
                        else
                        {
                            _ebAdjustData.BlLocationL.FreeShape = ebDataTag.BLLocationTag.LEFT.FREESHAPE;
                            _ebAdjustData.BlLocationL.BlackBorderWidth = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationL.AdjustmentPoints = ebDataTag.BLLocationTag.LEFT.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationL.Points = ebDataTag.BLLocationTag.LEFT.POINT;
                        }
                    }
                    else if (!isSupportProjectorRmiaEBBL)
                    {
                        // With no area support, one read supplies all four black-level geometry
                        // values to both the plain and the UnLink fields, so the two sets hold
                        // identical data.
                        _ebAdjustData.BlLocationL.FreeShape = ebDataTag.BLLocationTag.LEFT.FREESHAPE;
                        _ebAdjustData.BlLocationL.BlackBorderWidth = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                        _ebAdjustData.BlLocationL.AdjustmentPoints = ebDataTag.BLLocationTag.LEFT.ADJUSTMENTPOINTS;
                        _ebAdjustData.BlLocationL.Points = ebDataTag.BLLocationTag.LEFT.POINT;
                        _ebAdjustData.BlLocationL.FreeShapeUnLink = ebDataTag.BLLocationTag.LEFT.FREESHAPE;
                        _ebAdjustData.BlLocationL.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                        _ebAdjustData.BlLocationL.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.LEFT.ADJUSTMENTPOINTS;
                        _ebAdjustData.BlLocationL.PointsUnLink = ebDataTag.BLLocationTag.LEFT.POINT;
                    }
                }
                /// Shared Module End;
            }
            #endregion
            #region UPPER-MIDDLE
            if (_ebAdjustData.BlLocationT != null)
            {
                /// Shared Module Settings
                if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.UpperFrame == reloadRoundType)
                {
                    // Upper side, same rule as the left, taken from UPPER and gated on ALL or
                    // UpperFrame.
                    _ebAdjustData.BlLocationT.InterLocked = ebDataTag.BLLocationTag.UPPER.INTERLOCKED;
                    _ebAdjustData.BlLocationT.Color = ebDataTag.BLLocationTag.UPPER.COLOR.ToString();
                    if (isSupportProjectorRmiaEBBL)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.BlLocationT.FreeShapeUnLink = ebDataTag.BLLocationTag.UPPER.FREESHAPE;
                            _ebAdjustData.BlLocationT.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationT.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.UPPER.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationT.PointsUnLink = ebDataTag.BLLocationTag.UPPER.POINT;
                        }
                        else
                        {
                            _ebAdjustData.BlLocationT.FreeShape = ebDataTag.BLLocationTag.UPPER.FREESHAPE;
                            _ebAdjustData.BlLocationT.BlackBorderWidth = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationT.AdjustmentPoints = ebDataTag.BLLocationTag.UPPER.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationT.Points = ebDataTag.BLLocationTag.UPPER.POINT;
                        }
                    }
                    else if (!isSupportProjectorRmiaEBBL)
                    {
                        _ebAdjustData.BlLocationT.FreeShape = ebDataTag.BLLocationTag.UPPER.FREESHAPE;
                        _ebAdjustData.BlLocationT.BlackBorderWidth = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                        _ebAdjustData.BlLocationT.AdjustmentPoints = ebDataTag.BLLocationTag.UPPER.ADJUSTMENTPOINTS;
                        _ebAdjustData.BlLocationT.Points = ebDataTag.BLLocationTag.UPPER.POINT;
                        _ebAdjustData.BlLocationT.FreeShapeUnLink = ebDataTag.BLLocationTag.UPPER.FREESHAPE;
                        _ebAdjustData.BlLocationT.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                        _ebAdjustData.BlLocationT.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.UPPER.ADJUSTMENTPOINTS;
                        _ebAdjustData.BlLocationT.PointsUnLink = ebDataTag.BLLocationTag.UPPER.POINT;
                    }
                }
                /// Shared Module End
            }
            #endregion
            #region RIGHT-RIGHT
            if (_ebAdjustData.BlLocationR != null)
            {
                /// Shared Module Settings
                if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.RightFrame == reloadRoundType)
                {
                    // Right side, same rule as the left, taken from RIGHT and gated on ALL or
                    // RightFrame.
                    _ebAdjustData.BlLocationR.InterLocked = ebDataTag.BLLocationTag.RIGHT.INTERLOCKED;
                    _ebAdjustData.BlLocationR.Color = ebDataTag.BLLocationTag.RIGHT.COLOR.ToString();
                    if (isSupportProjectorRmiaEBBL)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.BlLocationR.FreeShapeUnLink = ebDataTag.BLLocationTag.RIGHT.FREESHAPE;
                            _ebAdjustData.BlLocationR.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationR.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.RIGHT.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationR.PointsUnLink = ebDataTag.BLLocationTag.RIGHT.POINT;
                        }
                        else
                        {
                            _ebAdjustData.BlLocationR.FreeShape = ebDataTag.BLLocationTag.RIGHT.FREESHAPE;
                            _ebAdjustData.BlLocationR.BlackBorderWidth = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationR.AdjustmentPoints = ebDataTag.BLLocationTag.RIGHT.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationR.Points = ebDataTag.BLLocationTag.RIGHT.POINT;
                        }
                    }
                    else if (!isSupportProjectorRmiaEBBL)
                    {
                        _ebAdjustData.BlLocationR.FreeShape = ebDataTag.BLLocationTag.RIGHT.FREESHAPE;
                        _ebAdjustData.BlLocationR.BlackBorderWidth = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                        _ebAdjustData.BlLocationR.AdjustmentPoints = ebDataTag.BLLocationTag.RIGHT.ADJUSTMENTPOINTS;
                        _ebAdjustData.BlLocationR.Points = ebDataTag.BLLocationTag.RIGHT.POINT;
                        _ebAdjustData.BlLocationR.FreeShapeUnLink = ebDataTag.BLLocationTag.RIGHT.FREESHAPE;
                        _ebAdjustData.BlLocationR.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                        _ebAdjustData.BlLocationR.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.RIGHT.ADJUSTMENTPOINTS;
                        _ebAdjustData.BlLocationR.PointsUnLink = ebDataTag.BLLocationTag.RIGHT.POINT;
                    }
                }
                /// Shared Module End
            }
            #endregion
            #region LOWER-BOTTOM
            if (_ebAdjustData.BlLocationB != null)
            {
                /// Shared Module Settings
                if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.LowerFrame == reloadRoundType)
                {
                    // Lower side, same rule as the left, taken from LOWER and gated on ALL or
                    // LowerFrame.
                    _ebAdjustData.BlLocationB.InterLocked = ebDataTag.BLLocationTag.LOWER.INTERLOCKED;
                    _ebAdjustData.BlLocationB.Color = ebDataTag.BLLocationTag.LOWER.COLOR.ToString();
                    if (isSupportProjectorRmiaEBBL)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.BlLocationB.FreeShapeUnLink = ebDataTag.BLLocationTag.LOWER.FREESHAPE;
                            _ebAdjustData.BlLocationB.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationB.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.LOWER.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationB.PointsUnLink = ebDataTag.BLLocationTag.LOWER.POINT;
                        }
                        else
                        {
                            _ebAdjustData.BlLocationB.FreeShape = ebDataTag.BLLocationTag.LOWER.FREESHAPE;
                            _ebAdjustData.BlLocationB.BlackBorderWidth = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationB.AdjustmentPoints = ebDataTag.BLLocationTag.LOWER.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationB.Points = ebDataTag.BLLocationTag.LOWER.POINT;
                        }
                    }
                    else if (!isSupportProjectorRmiaEBBL)
                    {
                        _ebAdjustData.BlLocationB.FreeShape = ebDataTag.BLLocationTag.LOWER.FREESHAPE;
                        _ebAdjustData.BlLocationB.BlackBorderWidth = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                        _ebAdjustData.BlLocationB.AdjustmentPoints = ebDataTag.BLLocationTag.LOWER.ADJUSTMENTPOINTS;
                        _ebAdjustData.BlLocationB.Points = ebDataTag.BLLocationTag.LOWER.POINT;
                        _ebAdjustData.BlLocationB.FreeShapeUnLink = ebDataTag.BLLocationTag.LOWER.FREESHAPE;
                        _ebAdjustData.BlLocationB.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                        _ebAdjustData.BlLocationB.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.LOWER.ADJUSTMENTPOINTS;
                        _ebAdjustData.BlLocationB.PointsUnLink = ebDataTag.BLLocationTag.LOWER.POINT;
                    }
                }
                /// Shared Module End
            }
            #endregion

            // Revert Black Level Area (To setting)
            if (isSupportProjectorRmiaEBBL)
            {
                // The calling thread is blocked for 100 ms before the switch back is sent.
                // Together with the command round trips, this makes the whole method block its
                // caller; calling it from a UI thread stalls that thread for the full sequence.
                Thread.Sleep(100);
                // Set back the original value.
                pjController.EdgeBlendingController.SendProjectorEBBLAreaCmd(isBlackLevelAreaLinked ? 1 : 0, null);
                // Second read, now in the original mode. Every location assignment below writes into the
                // field set that the first pass left untouched, so together the two passes fill
                // both the linked and the UnLink fields.
                ebDataTag = pjController.EdgeBlendingController.GetProjectorRmiaGeoEBBLMaunalInfoCmd();
                // The area setting is taken from this read, which reflects the original area.
                _ebAdjustData.EbSetting.BlackLevelArea = ebDataTag.EBSettingTag.BlackLevelArea;
                #region LEFT-LEFT
                // The second pass uses the same per-side gating as the first. It rewrites only the
                // area fields, so Enable, Start, End, InterLocked and Color keep the values taken
                // from the first read. A left-only reload touches only the left side in both
                // passes.
                if (_ebAdjustData.EbLocationL != null)
                {
                    /// Shared Module Settings
                    if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.LeftFrame == reloadRoundType)
                    {
                        // Worked case: a projector reporting flag 1 is linked. It is sent 0, and
                        // its first read goes to OutsideAreaUnLink and KeystoneAreaUnLink. It is
                        // then sent 1, and this read goes to OutsideArea and KeystoneArea. An
                        // unlinked projector (flag 0) follows the mirror path.
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.EbLocationL.OutsideArea = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationL.KeystoneArea = ebDataTag.BLLocationTag.LEFT.KEYSTONEAREA;
                        }
                        else
                        {
                            _ebAdjustData.EbLocationL.OutsideAreaUnLink = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationL.KeystoneAreaUnLink = ebDataTag.BLLocationTag.LEFT.KEYSTONEAREA;
                        }
                    }
                    /// Shared Module End
                }
                #endregion
                #region UPPER-MIDDLE
                // Upper side of the second pass, mirroring the left with UPPER values.
                if (_ebAdjustData.EbLocationT != null)
                {
                    /// Shared Module Settings
                    if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.UpperFrame == reloadRoundType)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.EbLocationT.OutsideArea = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationT.KeystoneArea = ebDataTag.BLLocationTag.UPPER.KEYSTONEAREA;
                        }
                        else
                        {
                            _ebAdjustData.EbLocationT.OutsideAreaUnLink = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationT.KeystoneAreaUnLink = ebDataTag.BLLocationTag.UPPER.KEYSTONEAREA;
                        }
                    }
                    /// Shared Module End
                }
                #endregion
                #region RIGHT-RIGHT
                // Right side of the second pass, mirroring the left with RIGHT values.
                if (_ebAdjustData.EbLocationR != null)
                {
                    /// Shared Module Settings
                    if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.RightFrame == reloadRoundType)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.EbLocationR.OutsideArea = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationR.KeystoneArea = ebDataTag.BLLocationTag.RIGHT.KEYSTONEAREA;
                        }
                        else
                        {
                            _ebAdjustData.EbLocationR.OutsideAreaUnLink = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationR.KeystoneAreaUnLink = ebDataTag.BLLocationTag.RIGHT.KEYSTONEAREA;
                        }
                    }
                    /// Shared Module End
                }
                #endregion
                #region LOWER-BOTTOM
                // Lower side of the second pass, mirroring the left with LOWER values.
                if (_ebAdjustData.EbLocationB != null)
                {
                    /// Shared Module Settings
                    if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.LowerFrame == reloadRoundType)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.EbLocationB.OutsideArea = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationB.KeystoneArea = ebDataTag.BLLocationTag.LOWER.KEYSTONEAREA;
                        }
                        else
                        {
                            _ebAdjustData.EbLocationB.OutsideAreaUnLink = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                            _ebAdjustData.EbLocationB.KeystoneAreaUnLink = ebDataTag.BLLocationTag.LOWER.KEYSTONEAREA;
                        }
                    }
                    /// Shared Module End
                }
                #endregion
                #region BLACK LEVEL LEFT-LEFT
                // The black-level geometry follows the same swap. A linked projector gets its
                // plain FreeShape, BlackBorderWidth, AdjustmentPoints and Points from this read,
                // which was taken in the original area; an unlinked one gets its UnLink set from
                // it. Color and InterLocked are left as the first pass set them.
                if (_ebAdjustData.BlLocationL != null)
                {
                    if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.LeftFrame == reloadRoundType)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.BlLocationL.FreeShape = ebDataTag.BLLocationTag.LEFT.FREESHAPE;
                            _ebAdjustData.BlLocationL.BlackBorderWidth = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationL.AdjustmentPoints = ebDataTag.BLLocationTag.LEFT.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationL.Points = ebDataTag.BLLocationTag.LEFT.POINT;
                        }
                        else
                        {
                            _ebAdjustData.BlLocationL.FreeShapeUnLink = ebDataTag.BLLocationTag.LEFT.FREESHAPE;
                            _ebAdjustData.BlLocationL.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.LEFT.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationL.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.LEFT.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationL.PointsUnLink = ebDataTag.BLLocationTag.LEFT.POINT;
                        }
                    }
                }
                #endregion
                #region BLACK LEVEL UPPER-MIDDLE
                // Upper black-level side of the second pass, same swap as the left.
                if (_ebAdjustData.BlLocationT != null)
                {
                    if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.UpperFrame == reloadRoundType)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.BlLocationT.FreeShape = ebDataTag.BLLocationTag.UPPER.FREESHAPE;
                            _ebAdjustData.BlLocationT.BlackBorderWidth = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationT.AdjustmentPoints = ebDataTag.BLLocationTag.UPPER.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationT.Points = ebDataTag.BLLocationTag.UPPER.POINT;
                        }
                        else
                        {
                            _ebAdjustData.BlLocationT.FreeShapeUnLink = ebDataTag.BLLocationTag.UPPER.FREESHAPE;
                            _ebAdjustData.BlLocationT.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.UPPER.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationT.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.UPPER.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationT.PointsUnLink = ebDataTag.BLLocationTag.UPPER.POINT;
                        }
                    }
                }
                #endregion
                #region BLACK LEVEL RIGHT-RIGHT
                // Right black-level side of the second pass, same swap as the left.
                if (_ebAdjustData.BlLocationR != null)
                {
                    if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.RightFrame == reloadRoundType)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.BlLocationR.FreeShape = ebDataTag.BLLocationTag.RIGHT.FREESHAPE;
                            _ebAdjustData.BlLocationR.BlackBorderWidth = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationR.AdjustmentPoints = ebDataTag.BLLocationTag.RIGHT.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationR.Points = ebDataTag.BLLocationTag.RIGHT.POINT;
                        }
                        else
                        {
                            _ebAdjustData.BlLocationR.FreeShapeUnLink = ebDataTag.BLLocationTag.RIGHT.FREESHAPE;
                            _ebAdjustData.BlLocationR.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.RIGHT.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationR.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.RIGHT.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationR.PointsUnLink = ebDataTag.BLLocationTag.RIGHT.POINT;
                        }
                    }
                }
                #endregion
                #region BLACK LEVEL LOWER-BOTTOM
                // Lower black-level side of the second pass, same swap as the left.
                if (_ebAdjustData.BlLocationB != null)
                {
                    if (EdgeBlendingFrameType.ALL == reloadRoundType || EdgeBlendingFrameType.LowerFrame == reloadRoundType)
                    {
                        if (isBlackLevelAreaLinked)
                        {
                            _ebAdjustData.BlLocationB.FreeShape = ebDataTag.BLLocationTag.LOWER.FREESHAPE;
                            _ebAdjustData.BlLocationB.BlackBorderWidth = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationB.AdjustmentPoints = ebDataTag.BLLocationTag.LOWER.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationB.Points = ebDataTag.BLLocationTag.LOWER.POINT;
                        }
                        else
                        {
                            _ebAdjustData.BlLocationB.FreeShapeUnLink = ebDataTag.BLLocationTag.LOWER.FREESHAPE;
                            _ebAdjustData.BlLocationB.BlackBorderWidthUnLink = ebDataTag.BLLocationTag.LOWER.BLACKBORDERWIDTH;
                            _ebAdjustData.BlLocationB.AdjustmentPointsUnLink = ebDataTag.BLLocationTag.LOWER.ADJUSTMENTPOINTS;
                            _ebAdjustData.BlLocationB.PointsUnLink = ebDataTag.BLLocationTag.LOWER.POINT;
                        }
                    }
                }
                #endregion
                // EbBrightInside
                EbBrightInside = RgbToLong(ebDataTag.EBBrightInsideTag.COLOR.R, ebDataTag.EBBrightInsideTag.COLOR.G, ebDataTag.EBBrightInsideTag.COLOR.B);
                // Unlike the first pass, the inside color and interlock are replaced only when the
                // combined value from this read is non-zero. A zero result keeps the values stored
                // from the first read, so one source or the other always leaves a value in place.
                if (EbBrightInside != 0)
                {
                    _ebAdjustData.EbBrightInside.InterLocked = ebDataTag.EBBrightInsideTag.INTERLOCKED;
                    _ebAdjustData.EbBrightInside.Color = EbBrightInside.ToString();
                }

                // Black Level Color Bottom+Top+Right+Left
                EbBrightOutside = RgbToLong(ebDataTag.EBBrightOutsideTag.COLOR.R, ebDataTag.EBBrightOutsideTag.COLOR.G, ebDataTag.EBBrightOutsideTag.COLOR.B);
                // Same rule for the outside color. A non-zero combined value replaces both Color
                // and InterLocked; zero keeps the first read's values. Here InterLocked is written
                // before Color, which is the reverse of the first-pass order.
                if (EbBrightOutside != 0)
                {
                    _ebAdjustData.EbBrightOutside.InterLocked = ebDataTag.EBBrightOutsideTag.INTERLOCKED;
                    _ebAdjustData.EbBrightOutside.Color = EbBrightOutside.ToString();
                }
            }
        }
    }
}
