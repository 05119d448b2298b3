/*
 * Rebuilds a projector's edge-blending and black-level settings from one loaded project record and
 * writes them to the device. The method fills an adjustment object from the record, picking source
 * fields by the model's linked black-level value, by free-shape support and by the record's area
 * mode. That object then becomes the only entry of the projector object's cleared history list.
 * Then the device gets an area selection and a full settings command, the user gamma, and one
 * command per side whose record flag differs from the filled value. Every send reads the filled
 * data, so the fill must come first.
 */
using GarvoLio;
using log4net;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using System.Linq;

namespace LorviZa.ViewModels {
    public partial class IIAMainWindowViewModel : BasePageViewModel {
        /// <summary>
        /// Takes the device id used to look up both the controller and the stored projector object,
        /// plus the parsed project record that supplies every value. The work runs in three stages
        /// inside the controller check. First edgeBlendingData is built from the record. Then full
        /// settings are pushed through one or two area selections. Last come single-side
        /// corrections for enable and free-shape flags. No send result is inspected, and an
        /// exception from a hex parse during the fill ends the method before any command goes out.
        /// </summary>
        private int SendEdgeBlendingBlackLevelToProjector(string deviceId,PrjsListItem geoPrjFile)
        {
            // Nothing below assigns this variable again, so the method returns 0 on every path:
            // when the controller lookup fails, when the object lookup fails, and after all sends.
            int retcode = 0;
            // Stays false unless both lookups succeed. It selects between the free-shape fill,
            // based on points and border width, and the fill based on outside and keystone areas.
            // It also gates the per-side free-shape corrections at the end.
            var isFreeShapeBlankArea = false;
            // The as cast gives null when the id has no controller or the controller is some other
            // type; then the whole body is skipped and no command reaches the device. The
            // controller supplies the model info, the capability checks and every send used below.
            var pjController = ProjectManager.GetInstance().GetController(deviceId) as ProjectorController;
            // The stored projector object owns the history list that is cleared and refilled
            // below. When it is null, the fill and the history update are skipped, but the sending
            // stage still runs whenever the controller exists.
            var pjObject = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;
            // Main working object. It gets all values read from the record, is appended to the
            // history, and is the source for every copy that is sent. The four Eb locations are
            // replaced with new instances here; the Bl locations are used as the data object
            // supplies them.
            var edgeBlendingData = new PjEdgeBlendingAdjustData();
            edgeBlendingData.EbLocationL = new EdgeBlendingLocation(); ;
            edgeBlendingData.EbLocationT = new EdgeBlendingLocation();
            edgeBlendingData.EbLocationR = new EdgeBlendingLocation();
            edgeBlendingData.EbLocationB = new EdgeBlendingLocation();
            // Second object that is actually handed to the send calls. Until a branch below
            // replaces it with a clone of edgeBlendingData, or assigns edgeBlendingData to it, it
            // holds only freshly constructed values. The supported-area branches send it in that
            // state once, to the area not chosen by the record.
            var edgeBlendingAreaData = new PjEdgeBlendingAdjustData();
            edgeBlendingAreaData.EbLocationL = new EdgeBlendingLocation();
            edgeBlendingAreaData.EbLocationT = new EdgeBlendingLocation();
            edgeBlendingAreaData.EbLocationR = new EdgeBlendingLocation();
            edgeBlendingAreaData.EbLocationB = new EdgeBlendingLocation();
            // Set only inside the projector-object block. When that object is missing, this stays
            // false and the sending stage takes the branch that selects the area straight from the
            // record's mode.
            var isSupportBlackLevelArea = false;

            // Every step from filling to sending sits inside this check, so a missing controller
            // means no history change and no device traffic.
            if (pjController != null)
            {
                // Guards the fill and the history update; when the object is missing,
                // edgeBlendingData keeps its constructed values when it is sent below.
                if (pjObject != null)
                {
                    // The model's linked level picks which record blocks supply the colours and
                    // area widths when free shape is not supported. A value of 1 reads the
                    // EDGEBLEND_LOCATION blocks, and 2 reads the BLACKLEVEL_LOCATION blocks. Any
                    // other value matches neither branch, so those fields keep their constructed
                    // values.
                    var bl_level = pjController.iiaPjDevice.RmiaModelInfo.BlkLevelGeoLinked;
                    // Capability query on the device controller. When true, black-level data is
                    // filled through border width, adjustment points and 17 converted points per
                    // side instead of outside and keystone areas.
                    isFreeShapeBlankArea = pjController.EdgeBlendingController.IsSupportProjectorEBBL_BLACK_BORDER_AREA_FREE_SHAPE();
                    // Stores the capability result on the data object; after all full sends, the
                    // user gamma command is sent only when this is true.
                    edgeBlendingData.IsUserCurveActive = pjController.EdgeBlendingController.IsSupportProjectorEBBL_BLACK_USER_GAMMA();

                    //restore history data from new local file
                    pjObject.AdjustInfo.PjEbHistory.PjadjustDataList.Clear();
                    // The history list was emptied just above, so once the fill finishes and the
                    // entry is added, the history holds just this one object. If a parse throws in
                    // between, the list is left empty.
                    edgeBlendingData.EbSetting.ControlMode = geoPrjFile.EDGEBLEND_SETTING.ControlMode;
                    // The record keeps the marker as a number; any nonzero value, such as 1 or 2,
                    // becomes true and 0 becomes false.
                    edgeBlendingData.EbSetting.Marker = geoPrjFile.EDGEBLEND_SETTING.Marker != 0;                    
                    // BlackLevelArea takes BLACKLEVEL_SETTING.Mode, while every mode branch below
                    // tests BLACKLEVEL_AREA_SETTING.Mode; these are two separate record fields.
                    edgeBlendingData.EbSetting.BlackLevelArea = geoPrjFile.BLACKLEVEL_SETTING.Mode;
                    edgeBlendingData.EbBrightInside.InterLocked = geoPrjFile.EDGEBLEND_BRIGHT_INSIDE.INTERLOCKED;
                    // The record keeps colours as hexadecimal text; long.Parse with HexNumber
                    // turns it into a number, and ToString writes it back in decimal. For example
                    // "1F" becomes "31" and "FF" becomes "255". A null colour parses as "0" and
                    // gives "0". A "0x" prefix or a non-hex character throws FormatException, and
                    // more than 16 hex digits throws OverflowException. Sixteen F digits read as
                    // two's complement and give "-1".
                    edgeBlendingData.EbBrightInside.Color = long.Parse(geoPrjFile.EDGEBLEND_BRIGHT_INSIDE.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_BRIGHT_INSIDE.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();                    
                    edgeBlendingData.EbBrightOutside.InterLocked = geoPrjFile.EDGEBLEND_BRIGHT_OUTSIDE.INTERLOCKED;
                    edgeBlendingData.EbBrightOutside.Color = long.Parse(geoPrjFile.EDGEBLEND_BRIGHT_OUTSIDE.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_BRIGHT_OUTSIDE.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();                    
                    // The record stores gamma in hundredths; dividing by 100.0 gives the working
                    // value, for example 220 becomes 2.2 and 50 becomes 0.5. A stored 0 divides to
                    // exactly 0.0, and that case is replaced by 1.0. The same rule is repeated for
                    // the right, upper and lower sides.
                    edgeBlendingData.EbGamma.GammaL = geoPrjFile.EDGEBLEND_GAMMADATA_LEFT.GAMMA / 100.0 == 0.0 ? 1.0 : geoPrjFile.EDGEBLEND_GAMMADATA_LEFT.GAMMA / 100.0;
                    edgeBlendingData.EbGamma.GammaR = geoPrjFile.EDGEBLEND_GAMMADATA_RIGHT.GAMMA / 100.0 == 0.0 ? 1.0 : geoPrjFile.EDGEBLEND_GAMMADATA_RIGHT.GAMMA / 100.0;
                    edgeBlendingData.EbGamma.GammaT = geoPrjFile.EDGEBLEND_GAMMADATA_UPPER.GAMMA / 100.0 == 0.0 ? 1.0 : geoPrjFile.EDGEBLEND_GAMMADATA_UPPER.GAMMA / 100.0;
                    edgeBlendingData.EbGamma.GammaB = geoPrjFile.EDGEBLEND_GAMMADATA_LOWER.GAMMA / 100.0 == 0.0 ? 1.0 : geoPrjFile.EDGEBLEND_GAMMADATA_LOWER.GAMMA / 100.0;

                    //default all edgeblend area show.
                    edgeBlendingData.EbLocationL.Enable = true;
                    // Start takes START, and End takes the record's WIDTH value unchanged rather
                    // than START plus WIDTH. For example, START 100 and WIDTH 300 give Start 100
                    // and End 300.
                    edgeBlendingData.EbLocationL.Start = geoPrjFile.EDGEBLEND_LOCATION_LEFT.START;
                    edgeBlendingData.EbLocationL.End = geoPrjFile.EDGEBLEND_LOCATION_LEFT.WIDTH;
                    edgeBlendingData.EbLocationT.Enable = true;
                    edgeBlendingData.EbLocationT.Start = geoPrjFile.EDGEBLEND_LOCATION_UPPER.START;
                    edgeBlendingData.EbLocationT.End = geoPrjFile.EDGEBLEND_LOCATION_UPPER.WIDTH;
                    edgeBlendingData.EbLocationR.Enable = true;
                    edgeBlendingData.EbLocationR.Start = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.START;
                    edgeBlendingData.EbLocationR.End = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.WIDTH;
                    edgeBlendingData.EbLocationB.Enable = true;
                    edgeBlendingData.EbLocationB.Start = geoPrjFile.EDGEBLEND_LOCATION_LOWER.START;
                    edgeBlendingData.EbLocationB.End = geoPrjFile.EDGEBLEND_LOCATION_LOWER.WIDTH;

                    // Picks where colour and interlock values come from. Without free-shape
                    // support the choice depends on bl_level. With free-shape support, the else
                    // branch always reads the BLACKLEVEL_LOCATION blocks, whatever bl_level is.
                    if (!isFreeShapeBlankArea)
                    {
                        // Linked level 1 copies each EDGEBLEND_LOCATION side into both the Eb and
                        // the Bl location, so the two location sets end with equal interlock and
                        // colour values per side.
                        if (bl_level == 1)
                        {
                            edgeBlendingData.EbLocationL.InterLocked = geoPrjFile.EDGEBLEND_LOCATION_LEFT.INTERLOCKED;
                            edgeBlendingData.EbLocationL.Color = long.Parse(geoPrjFile.EDGEBLEND_LOCATION_LEFT.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_LOCATION_LEFT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();                                                        
                            // The same hex-to-decimal conversion runs a second time on the same
                            // record text, so EbLocationL.Color and BlLocationL.Color hold equal
                            // strings, for example "255" for "FF".
                            edgeBlendingData.BlLocationL.InterLocked = geoPrjFile.EDGEBLEND_LOCATION_LEFT.INTERLOCKED;
                            edgeBlendingData.BlLocationL.Color = long.Parse(geoPrjFile.EDGEBLEND_LOCATION_LEFT.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_LOCATION_LEFT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                            edgeBlendingData.EbLocationT.InterLocked = geoPrjFile.EDGEBLEND_LOCATION_UPPER.INTERLOCKED;
                            edgeBlendingData.EbLocationT.Color = long.Parse(geoPrjFile.EDGEBLEND_LOCATION_UPPER.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_LOCATION_UPPER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();                            
                            edgeBlendingData.BlLocationT.InterLocked = geoPrjFile.EDGEBLEND_LOCATION_UPPER.INTERLOCKED;
                            edgeBlendingData.BlLocationT.Color = long.Parse(geoPrjFile.EDGEBLEND_LOCATION_UPPER.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_LOCATION_UPPER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                            edgeBlendingData.EbLocationR.InterLocked = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.INTERLOCKED;
                            edgeBlendingData.EbLocationR.Color = long.Parse(geoPrjFile.EDGEBLEND_LOCATION_RIGHT.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_LOCATION_RIGHT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();                            
                            edgeBlendingData.BlLocationR.InterLocked = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.INTERLOCKED;
                            edgeBlendingData.BlLocationR.Color = long.Parse(geoPrjFile.EDGEBLEND_LOCATION_RIGHT.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_LOCATION_RIGHT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                            edgeBlendingData.EbLocationB.InterLocked = geoPrjFile.EDGEBLEND_LOCATION_LOWER.INTERLOCKED;
                            edgeBlendingData.EbLocationB.Color = long.Parse(geoPrjFile.EDGEBLEND_LOCATION_LOWER.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_LOCATION_LOWER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();                            
                            edgeBlendingData.BlLocationB.InterLocked = geoPrjFile.EDGEBLEND_LOCATION_LOWER.INTERLOCKED;
                            edgeBlendingData.BlLocationB.Color = long.Parse(geoPrjFile.EDGEBLEND_LOCATION_LOWER.COLOR == null ? "0" : geoPrjFile.EDGEBLEND_LOCATION_LOWER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                        }
                        else if (bl_level == 2)
                        {
                            ///restore rmia model history
                            ///restore Blacklevel buffer
                            edgeBlendingData.BlLocationL.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.INTERLOCKED;
                            // Linked level 2 also fills both location sets, but from the
                            // BLACKLEVEL_LOCATION blocks, and writes the Bl location before the Eb
                            // location. Colours again go from hex text to decimal text, with null
                            // read as "0".
                            edgeBlendingData.BlLocationL.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_LEFT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                            edgeBlendingData.EbLocationL.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.INTERLOCKED;
                            edgeBlendingData.EbLocationL.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_LEFT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                            edgeBlendingData.BlLocationT.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.INTERLOCKED;
                            edgeBlendingData.BlLocationT.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_UPPER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                            edgeBlendingData.EbLocationT.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.INTERLOCKED;
                            edgeBlendingData.EbLocationT.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_UPPER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                            edgeBlendingData.BlLocationR.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.INTERLOCKED;
                            edgeBlendingData.BlLocationR.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                            edgeBlendingData.EbLocationR.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.INTERLOCKED;
                            edgeBlendingData.EbLocationR.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                            edgeBlendingData.BlLocationB.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.INTERLOCKED;
                            edgeBlendingData.BlLocationB.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_LOWER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                            edgeBlendingData.EbLocationB.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.INTERLOCKED;
                            edgeBlendingData.EbLocationB.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_LOWER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                        }
                    }
                    else
                    {
                        // Free-shape models get the same Bl-then-Eb copy from the
                        // BLACKLEVEL_LOCATION blocks as linked level 2, without consulting
                        // bl_level. So even a bl_level of 1 reads black-level colours here.
                        edgeBlendingData.BlLocationL.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.INTERLOCKED;
                        edgeBlendingData.BlLocationL.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_LEFT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                        edgeBlendingData.EbLocationL.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.INTERLOCKED;
                        edgeBlendingData.EbLocationL.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_LEFT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                        edgeBlendingData.BlLocationT.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.INTERLOCKED;
                        edgeBlendingData.BlLocationT.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_UPPER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                        edgeBlendingData.EbLocationT.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.INTERLOCKED;
                        edgeBlendingData.EbLocationT.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_UPPER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                        edgeBlendingData.BlLocationR.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.INTERLOCKED;
                        edgeBlendingData.BlLocationR.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                        edgeBlendingData.EbLocationR.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.INTERLOCKED;
                        edgeBlendingData.EbLocationR.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();

                        edgeBlendingData.BlLocationB.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.INTERLOCKED;
                        edgeBlendingData.BlLocationB.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_LOWER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                        edgeBlendingData.EbLocationB.InterLocked = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.INTERLOCKED;
                        edgeBlendingData.EbLocationB.Color = long.Parse(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.COLOR == null ? "0" : geoPrjFile.BLACKLEVEL_LOCATION_LOWER.COLOR, System.Globalization.NumberStyles.HexNumber).ToString();
                    }
                    
                    // Second capability query. It decides both which area fields get the record's
                    // area data in the fill below and how many area selections and full sends the
                    // sending stage makes.
                    isSupportBlackLevelArea = pjController.EdgeBlendingController.IsSupportProjectorEBBL_BLACK_LEVEL_AREA();
                    
                    ///Area subview data restore
                    if (isSupportBlackLevelArea)
                    {
                        // With area support, the record's area mode decides which field set is
                        // filled. Mode 1 writes the plain fields (OutsideArea, KeystoneArea,
                        // FreeShape, BlackBorderWidth, AdjustmentPoints, Points), and mode 0
                        // writes the matching UnLink fields. Any other mode fills neither set.
                        if (geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode == 1)
                        {                            
                            if (!isFreeShapeBlankArea)
                            {                                
                                // Mode 1 without free shape copies each EDGEBLEND side's
                                // OUTSIDEAREA and KEYSTONEAREA into the plain fields only; the
                                // UnLink fields keep their constructed values.
                                edgeBlendingData.EbLocationL.OutsideArea = geoPrjFile.EDGEBLEND_LOCATION_LEFT.OUTSIDEAREA;                                
                                edgeBlendingData.EbLocationL.KeystoneArea = geoPrjFile.EDGEBLEND_LOCATION_LEFT.KEYSTONEAREA;                                
                                edgeBlendingData.EbLocationT.OutsideArea = geoPrjFile.EDGEBLEND_LOCATION_UPPER.OUTSIDEAREA;                                
                                edgeBlendingData.EbLocationT.KeystoneArea = geoPrjFile.EDGEBLEND_LOCATION_UPPER.KEYSTONEAREA;                                
                                edgeBlendingData.EbLocationR.OutsideArea = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.OUTSIDEAREA;                                
                                edgeBlendingData.EbLocationR.KeystoneArea = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.KEYSTONEAREA;                                
                                edgeBlendingData.EbLocationB.OutsideArea = geoPrjFile.EDGEBLEND_LOCATION_LOWER.OUTSIDEAREA;                                
                                edgeBlendingData.EbLocationB.KeystoneArea = geoPrjFile.EDGEBLEND_LOCATION_LOWER.KEYSTONEAREA;                                
                            }
                            else
                            {
                                // Marks the side as free shape with the value 1. Near the end of
                                // the method, the record's BLACKLEVEL_LOCATION_LEFT.ENABLE is
                                // compared against this 1 to decide whether a per-side free-shape
                                // command is needed.
                                edgeBlendingData.BlLocationL.FreeShape = 1;
                                edgeBlendingData.BlLocationL.BlackBorderWidth = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.BLACKBORDERWIDTH;
                                edgeBlendingData.BlLocationL.AdjustmentPoints = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.ADJUSTMENTPOINTS;
                                // Each of the 17 record points goes through
                                // NumberConverterReduced16 in order, so POINT1 lands at index 0
                                // and POINT17 at index 16. Every side gets its own newly created
                                // array of 17 doubles.
                                edgeBlendingData.BlLocationL.Points = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT17),
                                };

                                
                                // Upper side, same pattern as the left: flag set to 1, border
                                // width and adjustment points copied as read, then the 17 points
                                // converted in order.
                                edgeBlendingData.BlLocationT.FreeShape = 1;
                                edgeBlendingData.BlLocationT.BlackBorderWidth = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.BLACKBORDERWIDTH;
                                edgeBlendingData.BlLocationT.AdjustmentPoints = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.ADJUSTMENTPOINTS;
                                edgeBlendingData.BlLocationT.Points = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT17),
                                };

                                // Right side, filled the same way from BLACKLEVEL_LOCATION_RIGHT,
                                // into a fresh array that no other field shares.
                                edgeBlendingData.BlLocationR.FreeShape = 1;
                                edgeBlendingData.BlLocationR.BlackBorderWidth = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.BLACKBORDERWIDTH;
                                edgeBlendingData.BlLocationR.AdjustmentPoints = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.ADJUSTMENTPOINTS;
                                edgeBlendingData.BlLocationR.Points = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT17),
                                };

                                // Lower side, the last of the four mode 1 free-shape fills. After
                                // it, all four Bl locations carry FreeShape 1.
                                edgeBlendingData.BlLocationB.FreeShape = 1;
                                edgeBlendingData.BlLocationB.BlackBorderWidth = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.BLACKBORDERWIDTH;
                                edgeBlendingData.BlLocationB.AdjustmentPoints = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.ADJUSTMENTPOINTS;
                                edgeBlendingData.BlLocationB.Points = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT17),
                                };
                            }
                        }
                        else if (geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode == 0)
                        {
                            // Mode 0 mirrors mode 1 but writes only the UnLink fields. The plain
                            // fields stay as constructed until the sending stage copies the UnLink
                            // values into the clone it sends.
                            if (!isFreeShapeBlankArea)
                            {
                                // The same EDGEBLEND OUTSIDEAREA and KEYSTONEAREA values as in
                                // mode 1, stored in the UnLink fields per side.
                                edgeBlendingData.EbLocationL.OutsideAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_LEFT.OUTSIDEAREA;
                                edgeBlendingData.EbLocationL.KeystoneAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_LEFT.KEYSTONEAREA;
                                edgeBlendingData.EbLocationT.OutsideAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_UPPER.OUTSIDEAREA;
                                edgeBlendingData.EbLocationT.KeystoneAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_UPPER.KEYSTONEAREA;
                                edgeBlendingData.EbLocationR.OutsideAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.OUTSIDEAREA;
                                edgeBlendingData.EbLocationR.KeystoneAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.KEYSTONEAREA;
                                edgeBlendingData.EbLocationB.OutsideAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_LOWER.OUTSIDEAREA;
                                edgeBlendingData.EbLocationB.KeystoneAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_LOWER.KEYSTONEAREA;
                            }
                            else
                            {
                                // FreeShapeUnLink gets 1 while the plain FreeShape stays as
                                // constructed in this mode. The free-shape corrections at the end
                                // still compare the record's ENABLE against the plain FreeShape
                                // field.
                                edgeBlendingData.BlLocationL.FreeShapeUnLink = 1;
                                edgeBlendingData.BlLocationL.BlackBorderWidthUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.BLACKBORDERWIDTH;
                                edgeBlendingData.BlLocationL.AdjustmentPointsUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.ADJUSTMENTPOINTS;
                                // Same 17-point conversion as in mode 1, kept in PointsUnLink as a
                                // new array; the sending stage later assigns this array to the
                                // clone's Points.
                                edgeBlendingData.BlLocationL.PointsUnLink = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT17),
                                };


                                // Upper side, UnLink fields only, same three values and 17 points
                                // from BLACKLEVEL_LOCATION_UPPER.
                                edgeBlendingData.BlLocationT.FreeShapeUnLink = 1;
                                edgeBlendingData.BlLocationT.BlackBorderWidthUnLink = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.BLACKBORDERWIDTH;
                                edgeBlendingData.BlLocationT.AdjustmentPointsUnLink = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.ADJUSTMENTPOINTS;
                                edgeBlendingData.BlLocationT.PointsUnLink = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT17),
                                };

                                // Right side, UnLink fields only, from BLACKLEVEL_LOCATION_RIGHT.
                                edgeBlendingData.BlLocationR.FreeShapeUnLink = 1;
                                edgeBlendingData.BlLocationR.BlackBorderWidthUnLink = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.BLACKBORDERWIDTH;
                                edgeBlendingData.BlLocationR.AdjustmentPointsUnLink = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.ADJUSTMENTPOINTS;
                                edgeBlendingData.BlLocationR.PointsUnLink = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT17),
                                };

                                // Lower side, UnLink fields only, from BLACKLEVEL_LOCATION_LOWER;
                                // this ends the mode 0 free-shape fill.
                                edgeBlendingData.BlLocationB.FreeShapeUnLink = 1;
                                edgeBlendingData.BlLocationB.BlackBorderWidthUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.BLACKBORDERWIDTH;
                                edgeBlendingData.BlLocationB.AdjustmentPointsUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.ADJUSTMENTPOINTS;
                                edgeBlendingData.BlLocationB.PointsUnLink = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT17),
                                };
                            }
                        }
                    }
                    ///restore new local data when old no
                    else if (!isFreeShapeBlankArea)
                    {
                        // Without area support, both the plain and the UnLink fields get the same
                        // values, so both sets agree whatever area mode the record holds. Linked
                        // level 1 reads each EDGEBLEND side's outside and keystone areas; other
                        // levels than 1 and 2 leave both sets as constructed.
                        if (bl_level == 1)
                        {
                            edgeBlendingData.EbLocationL.OutsideArea = geoPrjFile.EDGEBLEND_LOCATION_LEFT.OUTSIDEAREA;
                            edgeBlendingData.EbLocationL.KeystoneArea = geoPrjFile.EDGEBLEND_LOCATION_LEFT.KEYSTONEAREA;
                            edgeBlendingData.EbLocationT.OutsideArea = geoPrjFile.EDGEBLEND_LOCATION_UPPER.OUTSIDEAREA;
                            edgeBlendingData.EbLocationT.KeystoneArea = geoPrjFile.EDGEBLEND_LOCATION_UPPER.KEYSTONEAREA;
                            edgeBlendingData.EbLocationR.OutsideArea = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.OUTSIDEAREA;
                            edgeBlendingData.EbLocationR.KeystoneArea = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.KEYSTONEAREA;
                            edgeBlendingData.EbLocationB.OutsideArea = geoPrjFile.EDGEBLEND_LOCATION_LOWER.OUTSIDEAREA;
                            edgeBlendingData.EbLocationB.KeystoneArea = geoPrjFile.EDGEBLEND_LOCATION_LOWER.KEYSTONEAREA;
                            // Second copy of the same four outside and keystone pairs, into the
                            // UnLink fields. After this line group, for example, OutsideArea and
                            // OutsideAreaUnLink on the left side are equal.
                            edgeBlendingData.EbLocationL.OutsideAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_LEFT.OUTSIDEAREA;
                            edgeBlendingData.EbLocationL.KeystoneAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_LEFT.KEYSTONEAREA;
                            edgeBlendingData.EbLocationT.OutsideAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_UPPER.OUTSIDEAREA;
                            edgeBlendingData.EbLocationT.KeystoneAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_UPPER.KEYSTONEAREA;
                            edgeBlendingData.EbLocationR.OutsideAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.OUTSIDEAREA;
                            edgeBlendingData.EbLocationR.KeystoneAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.KEYSTONEAREA;
                            edgeBlendingData.EbLocationB.OutsideAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_LOWER.OUTSIDEAREA;
                            edgeBlendingData.EbLocationB.KeystoneAreaUnLink = geoPrjFile.EDGEBLEND_LOCATION_LOWER.KEYSTONEAREA;
                        }
                        else if (bl_level == 2)
                        {
                            // Linked level 2 reuses each BLACKLEVEL side's BLACKBORDERWIDTH as the
                            // outside area. No keystone value is read at this level, so
                            // KeystoneArea and KeystoneAreaUnLink keep their constructed values.
                            edgeBlendingData.EbLocationL.OutsideArea = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.BLACKBORDERWIDTH;
                            edgeBlendingData.EbLocationT.OutsideArea = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.BLACKBORDERWIDTH;
                            edgeBlendingData.EbLocationR.OutsideArea = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.BLACKBORDERWIDTH;
                            edgeBlendingData.EbLocationB.OutsideArea = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.BLACKBORDERWIDTH;

                            // Same border widths, written again into OutsideAreaUnLink so both
                            // field sets match.
                            edgeBlendingData.EbLocationL.OutsideAreaUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.BLACKBORDERWIDTH;
                            edgeBlendingData.EbLocationT.OutsideAreaUnLink = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.BLACKBORDERWIDTH;
                            edgeBlendingData.EbLocationR.OutsideAreaUnLink = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.BLACKBORDERWIDTH;
                            edgeBlendingData.EbLocationB.OutsideAreaUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.BLACKBORDERWIDTH;
                        }
                    }
                    else
                    {
                        ///restore local data when has local data
                        ///restore Blacklevel buffer
                        edgeBlendingData.BlLocationL.FreeShape = 1;
                        // Free-shape models without area support fill both the plain and the
                        // UnLink free-shape fields for every side from the BLACKLEVEL_LOCATION
                        // blocks. Here both flags are set to 1.
                        edgeBlendingData.BlLocationL.BlackBorderWidth = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.BLACKBORDERWIDTH;
                        edgeBlendingData.BlLocationL.AdjustmentPoints = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.ADJUSTMENTPOINTS;
                        // Built with new double[], separate from the PointsUnLink array filled
                        // below from the same record points, so changing an element of one later
                        // does not change the other.
                        edgeBlendingData.BlLocationL.Points = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT17),
                        };


                        edgeBlendingData.BlLocationT.FreeShape = 1;
                        edgeBlendingData.BlLocationT.BlackBorderWidth = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.BLACKBORDERWIDTH;
                        edgeBlendingData.BlLocationT.AdjustmentPoints = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.ADJUSTMENTPOINTS;
                        edgeBlendingData.BlLocationT.Points = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT17),
                        };

                        edgeBlendingData.BlLocationR.FreeShape = 1;
                        edgeBlendingData.BlLocationR.BlackBorderWidth = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.BLACKBORDERWIDTH;
                        edgeBlendingData.BlLocationR.AdjustmentPoints = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.ADJUSTMENTPOINTS;
                        edgeBlendingData.BlLocationR.Points = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT17),
                        };

                        edgeBlendingData.BlLocationB.FreeShape = 1;
                        edgeBlendingData.BlLocationB.BlackBorderWidth = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.BLACKBORDERWIDTH;
                        edgeBlendingData.BlLocationB.AdjustmentPoints = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.ADJUSTMENTPOINTS;
                        edgeBlendingData.BlLocationB.Points = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT17),
                        };

                        // UnLink half of the fill: flag 1, width, adjustment points and converted
                        // points, the same as the plain half, so both views start from equal
                        // values.
                        edgeBlendingData.BlLocationL.FreeShapeUnLink = 1;
                        edgeBlendingData.BlLocationL.BlackBorderWidthUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.BLACKBORDERWIDTH;
                        edgeBlendingData.BlLocationL.AdjustmentPointsUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.ADJUSTMENTPOINTS;
                        // Second conversion of the left points into its own array; the values
                        // equal those in Points, but the array instance differs.
                        edgeBlendingData.BlLocationL.PointsUnLink = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LEFT.POINT17),
                        };


                        edgeBlendingData.BlLocationT.FreeShapeUnLink = 1;
                        edgeBlendingData.BlLocationT.BlackBorderWidthUnLink = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.BLACKBORDERWIDTH;
                        edgeBlendingData.BlLocationT.AdjustmentPointsUnLink = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.ADJUSTMENTPOINTS;
                        edgeBlendingData.BlLocationT.PointsUnLink = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_UPPER.POINT17),
                        };

                        edgeBlendingData.BlLocationR.FreeShapeUnLink = 1;
                        edgeBlendingData.BlLocationR.BlackBorderWidthUnLink = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.BLACKBORDERWIDTH;
                        edgeBlendingData.BlLocationR.AdjustmentPointsUnLink = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.ADJUSTMENTPOINTS;
                        edgeBlendingData.BlLocationR.PointsUnLink = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.POINT17),
                        };

                        edgeBlendingData.BlLocationB.FreeShapeUnLink = 1;
                        edgeBlendingData.BlLocationB.BlackBorderWidthUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.BLACKBORDERWIDTH;
                        edgeBlendingData.BlLocationB.AdjustmentPointsUnLink = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.ADJUSTMENTPOINTS;
                        edgeBlendingData.BlLocationB.PointsUnLink = new double[]{
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT1),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT2),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT3),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT4),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT5),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT6),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT7),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT8),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT9),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT10),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT11),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT12),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT13),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT14),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT15),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT16),
                                    LorviZa.Utilities.Utilities.NumberConverterReduced16(geoPrjFile.BLACKLEVEL_LOCATION_LOWER.POINT17),
                        };
                    }

                   
                    // Tags the filled object with DATA_EB_BL_INFO and then appends it to the
                    // history cleared at the start of the fill.
                    var _edgeBlendingAdjustData = edgeBlendingData;
                    _edgeBlendingAdjustData.AdjustDataType = AdjustDataTypes.DATA_EB_BL_INFO;
                    // The history's current type is set to the same DATA_EB_BL_INFO value as the
                    // appended entry, so the two stay in step.
                    pjObject.AdjustInfo.PjEbHistory.CurrentAdjustDataType = AdjustDataTypes.DATA_EB_BL_INFO;
                    // Adds the entry after every fill branch has run, so it carries all values
                    // read from the record. The enable and free-shape corrections below assign to
                    // edgeBlendingData again.
                    pjObject.AdjustInfo.PjEbHistory.PjadjustDataList.Add(_edgeBlendingAdjustData);
                }

                // Runs whenever the controller exists. A supported area leads to two area
                // selections, each followed by a full send. Otherwise one selection from the
                // record's mode is followed by one full send. A mode other than 0 or 1 under
                // support sends nothing in this block.
                if (isSupportBlackLevelArea)
                {
                    if (geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode == 1)
                    {
                        // Mode 1: area 0 is selected first and receives the object that still
                        // holds only constructed values. Each full send in this method passes 0
                        // and true as its last two arguments. Only after that is the filled data
                        // copied and sent to area 1.
                        pjController.EdgeBlendingController.SendProjectorEBBLAreaCmd(0, null);
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, 0, true);

                        // Clone is taken after the blank send, so the filled values go only with
                        // the area 1 send; from here on, the corrections write to this copy and to
                        // edgeBlendingData separately.
                        edgeBlendingAreaData = edgeBlendingData.Clone();
                        pjController.EdgeBlendingController.SendProjectorEBBLAreaCmd(1, null);

                        // Mode 1 ends with area 1 selected, the same number as the record's mode.
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, 0, true);
                    }

                    if (geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode == 0)
                    {
                        // Mode 0 is the mirror of mode 1. Area 1 is selected and gets the blank
                        // object. Then area 0 is selected, and it gets the filled copy after the
                        // UnLink values have been moved into place.
                        pjController.EdgeBlendingController.SendProjectorEBBLAreaCmd(1, null);
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, 0, true);
                        pjController.EdgeBlendingController.SendProjectorEBBLAreaCmd(0, null);
                        // The clone is made after area 0 is selected. It starts from
                        // edgeBlendingData, whose plain area fields were left as constructed by
                        // the mode 0 fill.
                        edgeBlendingAreaData = edgeBlendingData.Clone();
                        ///restore data to local when old data not
                        if (!isFreeShapeBlankArea)
                        {
                            // The mode 0 fill stored the record's areas only in the UnLink fields.
                            // Copying them into the clone's plain fields means the area 0 send
                            // carries them. For example, a left OUTSIDEAREA of 10 reaches
                            // EbLocationL.OutsideArea here.
                            edgeBlendingAreaData.EbLocationL.OutsideArea = edgeBlendingData.EbLocationL.OutsideAreaUnLink;
                            edgeBlendingAreaData.EbLocationL.KeystoneArea = edgeBlendingData.EbLocationL.KeystoneAreaUnLink;
                            edgeBlendingAreaData.EbLocationT.OutsideArea = edgeBlendingData.EbLocationT.OutsideAreaUnLink;
                            edgeBlendingAreaData.EbLocationT.KeystoneArea = edgeBlendingData.EbLocationT.KeystoneAreaUnLink;
                            edgeBlendingAreaData.EbLocationR.OutsideArea = edgeBlendingData.EbLocationR.OutsideAreaUnLink;
                            edgeBlendingAreaData.EbLocationR.KeystoneArea = edgeBlendingData.EbLocationR.KeystoneAreaUnLink;
                            edgeBlendingAreaData.EbLocationB.OutsideArea = edgeBlendingData.EbLocationB.OutsideAreaUnLink;
                            edgeBlendingAreaData.EbLocationB.KeystoneArea = edgeBlendingData.EbLocationB.KeystoneAreaUnLink;
                        }
                        else
                        {
                            // Free-shape variant of the same move: width, adjustment points,
                            // points and flag go from each UnLink field into the clone's plain
                            // field, so the clone's FreeShape becomes 1 on every side.
                            edgeBlendingAreaData.BlLocationL.BlackBorderWidth = edgeBlendingData.BlLocationL.BlackBorderWidthUnLink;
                            edgeBlendingAreaData.BlLocationL.AdjustmentPoints = edgeBlendingData.BlLocationL.AdjustmentPointsUnLink;
                            // Arrays are reference types, so the clone's Points and
                            // edgeBlendingData's PointsUnLink become the same array, and writing
                            // an element through either is seen by both.
                            edgeBlendingAreaData.BlLocationL.Points = edgeBlendingData.BlLocationL.PointsUnLink;
                            edgeBlendingAreaData.BlLocationL.FreeShape = edgeBlendingData.BlLocationL.FreeShapeUnLink;
                            edgeBlendingAreaData.BlLocationT.BlackBorderWidth = edgeBlendingData.BlLocationT.BlackBorderWidthUnLink;
                            edgeBlendingAreaData.BlLocationT.AdjustmentPoints = edgeBlendingData.BlLocationT.AdjustmentPointsUnLink;
                            edgeBlendingAreaData.BlLocationT.Points = edgeBlendingData.BlLocationT.PointsUnLink;
                            edgeBlendingAreaData.BlLocationT.FreeShape = edgeBlendingData.BlLocationT.FreeShapeUnLink;
                            edgeBlendingAreaData.BlLocationR.BlackBorderWidth = edgeBlendingData.BlLocationR.BlackBorderWidthUnLink;
                            edgeBlendingAreaData.BlLocationR.AdjustmentPoints = edgeBlendingData.BlLocationR.AdjustmentPointsUnLink;
                            edgeBlendingAreaData.BlLocationR.Points = edgeBlendingData.BlLocationR.PointsUnLink;
                            edgeBlendingAreaData.BlLocationR.FreeShape = edgeBlendingData.BlLocationR.FreeShapeUnLink;
                            edgeBlendingAreaData.BlLocationB.BlackBorderWidth = edgeBlendingData.BlLocationB.BlackBorderWidthUnLink;
                            edgeBlendingAreaData.BlLocationB.AdjustmentPoints = edgeBlendingData.BlLocationB.AdjustmentPointsUnLink;
                            edgeBlendingAreaData.BlLocationB.Points = edgeBlendingData.BlLocationB.PointsUnLink;
                            edgeBlendingAreaData.BlLocationB.FreeShape = edgeBlendingData.BlLocationB.FreeShapeUnLink;
                        }
                        // Single full send for mode 0, to area 0, using the clone with the moved
                        // values.
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, 0, true);
                    }
                }
                else
                {
                    // Without area support, the record's mode goes straight to the area command,
                    // so any value, not just 0 or 1, is passed on. A single full send follows.
                    pjController.EdgeBlendingController.SendProjectorEBBLAreaCmd(geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode, null);
                    // No Clone here, unlike the supported branches. Because the fill already wrote
                    // the plain and UnLink fields alike, the plain fields the send carries already
                    // hold the record's values.
                    edgeBlendingAreaData = edgeBlendingData;
                    pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, 0, true);
                }

                // Runs after the full sends, so the gamma command follows the area selection made
                // above. It is skipped when the projector object was missing, because
                // IsUserCurveActive is only set in the fill.
                if (edgeBlendingData.IsUserCurveActive)
                {
                    // The value is scaled back to the file's hundredths and rounded to the nearest
                    // integer. For example, 2.2 gives 220. GammaL holds the value read from
                    // EDGEBLEND_GAMMADATA_LEFT, and a stored 0 arrives here as 100.
                    pjController.EdgeBlendingController.SendEdgeBlendingUserGammaCmd(
                        (int)System.Math.Round(edgeBlendingAreaData.EbGamma.GammaL * 100));
                }

                // Converts each record side's ENABLE flag to a boolean; any nonzero value counts
                // as enabled, for example 0 gives false and 1 or 2 give true.
                var isLinkedLeft = geoPrjFile.EDGEBLEND_LOCATION_LEFT.ENABLE != 0 ? true : false;
                var isLinkedUpper = geoPrjFile.EDGEBLEND_LOCATION_UPPER.ENABLE != 0 ? true : false;
                var isLinkedRight = geoPrjFile.EDGEBLEND_LOCATION_RIGHT.ENABLE != 0 ? true : false;
                var isLinkedLower= geoPrjFile.EDGEBLEND_LOCATION_LOWER.ENABLE != 0 ? true : false;
                // The fill set every Eb location's Enable to true, so normally only a side whose
                // record ENABLE is 0 gets a correction. For example, LEFT.ENABLE 0 gives false,
                // which differs from true. Both objects then get false, and one left-side command
                // follows.
                if (isLinkedLeft != edgeBlendingData.EbLocationL.Enable)
                {
                    edgeBlendingAreaData.EbLocationL.Enable = isLinkedLeft;
                    edgeBlendingData.EbLocationL.Enable = isLinkedLeft;
                    // Unlike the full sends, this passes a side-specific id from
                    // EBEdgeBlendIDSettingKind and false as the last argument. The data object
                    // sent is the same one the full sends used.
                    pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, (uint)EBEdgeBlendIDSettingKind.LinkedEBSet_Left, false);
                }
                // Upper side, the same comparison against the true set in the fill; a difference
                // leads to one upper-side command.
                if (isLinkedUpper != edgeBlendingData.EbLocationT.Enable)
                {
                    edgeBlendingAreaData.EbLocationT.Enable = isLinkedUpper;
                    edgeBlendingData.EbLocationT.Enable = isLinkedUpper;
                    pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, (uint)EBEdgeBlendIDSettingKind.LinkedEBSet_Upper, false);
                }
                // Right side, same rule; the sides are checked and sent in the order left, upper,
                // right, lower.
                if (isLinkedRight != edgeBlendingData.EbLocationR.Enable)
                { 
                    edgeBlendingAreaData.EbLocationR.Enable = isLinkedRight;
                    edgeBlendingData.EbLocationR.Enable = isLinkedRight;
                    pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, (uint)EBEdgeBlendIDSettingKind.LinkedEBSet_Right, false);
                }
                // Lower side, the last enable correction, sent with LinkedEBSet_Lower.
                if (isLinkedLower != edgeBlendingData.EbLocationB.Enable)
                {
                    edgeBlendingAreaData.EbLocationB.Enable = isLinkedLower;
                    edgeBlendingData.EbLocationB.Enable = isLinkedLower;
                    pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, (uint)EBEdgeBlendIDSettingKind.LinkedEBSet_Lower, false);
                }

                ///send freeshape setting to projector by link value
                if (isFreeShapeBlankArea)
                {
                    // Read only for free-shape models. The record's BLACKLEVEL ENABLE values are
                    // taken as they are, without turning them into booleans, and compared below
                    // with the FreeShape value held on each Bl location.
                    var isFreeShapeValueLeft = geoPrjFile.BLACKLEVEL_LOCATION_LEFT.ENABLE;
                    var isFreeShapeValueUpper = geoPrjFile.BLACKLEVEL_LOCATION_UPPER.ENABLE;
                    var isFreeShapeValueRight = geoPrjFile.BLACKLEVEL_LOCATION_RIGHT.ENABLE;
                    var isFreeShapeValueLower = geoPrjFile.BLACKLEVEL_LOCATION_LOWER.ENABLE;
                    // Mode 1 and the unsupported free-shape fill set FreeShape to 1, so a
                    // difference here means the record's ENABLE is not 1. For example, ENABLE 0
                    // sets the sent copy's FreeShape to 0 and sends BLLevel_SetFreeShape_Left. In
                    // mode 0, the compared FreeShape is the value left by the constructor.
                    if (isFreeShapeValueLeft != edgeBlendingData.BlLocationL.FreeShape)
                    {
                        edgeBlendingAreaData.BlLocationL.FreeShape = isFreeShapeValueLeft;
                        // The sent copy always takes the new value in its plain FreeShape. On
                        // edgeBlendingData, mode 1 updates the plain field and every other mode
                        // updates FreeShapeUnLink, matching the field set that mode's fill used.
                        if (geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode == 1) {
                            edgeBlendingData.BlLocationL.FreeShape = isFreeShapeValueLeft;
                        }
                        else
                        {
                            edgeBlendingData.BlLocationL.FreeShapeUnLink = isFreeShapeValueLeft;
                        }
                        // One command per differing side, with the side's free-shape id and false,
                        // the same pattern as the enable corrections.
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, (uint)EBEdgeBlendIDSettingKind.BLLevel_SetFreeShape_Left, false);
                    }
                    // Upper side, same comparison, field choice by mode and single command.
                    if (isFreeShapeValueUpper != edgeBlendingData.BlLocationT.FreeShape)
                    {
                        edgeBlendingAreaData.BlLocationT.FreeShape = isFreeShapeValueUpper;
                        if (geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode == 1)
                        {
                            edgeBlendingData.BlLocationT.FreeShape = isFreeShapeValueUpper;
                        }
                        else
                        {
                            edgeBlendingData.BlLocationT.FreeShapeUnLink = isFreeShapeValueUpper;
                        }
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, (uint)EBEdgeBlendIDSettingKind.BLLevel_SetFreeShape_Upper, false);
                    }
                    // Right side, same rule, sent with BLLevel_SetFreeShape_Right.
                    if (isFreeShapeValueRight != edgeBlendingData.BlLocationR.FreeShape)
                    {
                        edgeBlendingAreaData.BlLocationR.FreeShape = isFreeShapeValueRight;
                        if (geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode == 1)
                        {
                            edgeBlendingData.BlLocationR.FreeShape = isFreeShapeValueRight;
                        }
                        else
                        {
                            edgeBlendingData.BlLocationR.FreeShapeUnLink = isFreeShapeValueRight;
                        }
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, (uint)EBEdgeBlendIDSettingKind.BLLevel_SetFreeShape_Right, false);
                    }
                    // Lower side, the last free-shape correction, sent with
                    // BLLevel_SetFreeShape_Lower.
                    if (isFreeShapeValueLower != edgeBlendingData.BlLocationB.FreeShape)
                    {
                        edgeBlendingAreaData.BlLocationB.FreeShape = isFreeShapeValueLower;
                        if (geoPrjFile.BLACKLEVEL_AREA_SETTING.Mode == 1)
                        {
                            edgeBlendingData.BlLocationB.FreeShape = isFreeShapeValueLower;
                        }
                        else
                        {
                            edgeBlendingData.BlLocationB.FreeShapeUnLink = isFreeShapeValueLower;
                        }
                        pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlendingAreaData, (uint)EBEdgeBlendIDSettingKind.BLLevel_SetFreeShape_Lower, false);
                    }
                }
            }

            // Always 0, because the variable was never changed.
            return retcode;
        }
    }
}
