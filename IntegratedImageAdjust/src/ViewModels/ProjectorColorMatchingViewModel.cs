/*
 * Backs a projector colour-matching page. It holds bound channel values for three-colour and
 * seven-colour matching, plus luminance, chromaticity and gain values for measured and target
 * data. It loads these from the projector's controller and writes edits back one colour group at a
 * time. UpdateShowData binds the projector and fixes the display device, slider ranges and mode
 * lists; the Get methods and DoUpdateColorData then load device values while _isPassiveFlg is set.
 * User edits pass through OnPropertyChanged, which copies each value into the manual colour data
 * and records its group, and SendColorData sends that group to the device as integers.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Model;
using IIAController.Controller;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using LorviZa.Views.Windows.ColorMatching;
using System.Windows.Documents;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Diagnostics;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System.ComponentModel;
using System.Web;
using System.Diagnostics.CodeAnalysis;

namespace LorviZa.ViewModels
{
    public partial class ProjectorColorMatchingViewModel : BasePageViewModel
    {
        /// <summary>
        /// Group identifiers stored in UpdateColorFlag and dispatched by SendColorData. 0 means
        /// nothing has changed yet and matches no group.
        /// </summary>
        private const int COLOR3_RED = 1;
        private const int COLOR3_GREEN = 2;
        private const int COLOR3_BLUE = 3;
        private const int COLOR3_WHITE = 4;

        /// <summary>
        /// Seven-colour groups 5 to 11 follow the three-colour ones. Each takes three channel
        /// values from ColorData7, white included, so flag 11 sends three entries while
        /// three-colour white, flag 4, sends one. Every number here is a case label in
        /// SendColorData, where two equal labels would not compile, so each group needs its own
        /// value.
        /// </summary>
        private const int COLOR7_RED = 5;
        private const int COLOR7_GREEN = 6;
        private const int COLOR7_BLUE = 7;
        private const int COLOR7_CYAN = 8;
        private const int COLOR7_MAGENTA = 9;
        private const int COLOR7_YELLOW = 10;
        private const int COLOR7_WHITE = 11;

        /// <summary>
        /// Measured-data groups 12 to 16. Each bundles one colour's integer luminance with its two
        /// measured coordinates, so changing any one of the three fields marks all three for
        /// sending.
        /// </summary>
        private const int MEASURE_BLACK = 12;
        private const int MEASURE_RED = 13;
        private const int MEASURE_GREEN = 14;
        private const int MEASURE_BLUE = 15;
        private const int MEASURE_WHITE = 16;

        /// <summary>
        /// Target-data groups 17 to 23. Each bundles one colour's gain with its two target
        /// coordinates. They are sent with the same first command string as the measured groups and
        /// differ from them only in the second string.
        /// </summary>
        private const int TARGET_RED = 17;
        private const int TARGET_GREEN = 18;
        private const int TARGET_BLUE = 19;
        private const int TARGET_CYAN = 20;
        private const int TARGET_MAGENTA = 21;
        private const int TARGET_YELLOW = 22;
        private const int TARGET_WHITE = 23;

        /// <summary>
        /// The device exchanges chromaticity, and device 1 gains, as integers scaled by 1000.
        /// </summary>
        private const int COORD_RATE = 1000;
        /// <summary>
        /// Lower bound of the colour sliders, used only for display devices 1 and 2.
        /// </summary>
        private const int COLOR_MIN = 256;
        /// <summary>
        /// Gain range and step, applied only for display device 1.
        /// </summary>
        private const double GAIN_MIN = 0.2;
        /// <summary>
        /// The fractional gain range 0.2 to 1.0 corresponds to 200 to 1000 on the device once
        /// SendColorData multiplies it by COORD_RATE.
        /// </summary>
        private const double GAIN_MAX = 1;
        /// <summary>
        /// One step of 0.001 is one unit of the device's thousandths, the same unit COORD_RATE
        /// converts to and from, so the slider steps and the integer values sent line up.
        /// </summary>
        private const double GAIN_CHANGE = 0.001;

        /// <summary>
        /// Command type strings sent to the device. The first string names the group and the second
        /// names the colour within it. They must match the device's command names exactly.
        /// </summary>
        private const string COLOR_MATCHING = "COLOR MATCHING";
        /// <summary>
        /// Every three-colour read and write passes this string as the first argument to GetColors
        /// and SetColors, and one of the four colour strings below as the second.
        /// </summary>
        private const string COLOR_MATCHING_3COLORS = "COLOR MATCHING-3COLORS";
        private const string COLOR_MATCHING_3COLORS_RED = "COLOR MATCHING-3COLORS-RED";
        private const string COLOR_MATCHING_3COLORS_GREEN = "COLOR MATCHING-3COLORS-GREEN";
        private const string COLOR_MATCHING_3COLORS_BLUE = "COLOR MATCHING-3COLORS-BLUE";
        private const string COLOR_MATCHING_3COLORS_WHITE = "COLOR MATCHING-3COLORS-WHITE";
        /// <summary>
        /// The seven-colour strings follow the same pairing under their own group string.
        /// Seven-colour red is therefore addressed by a different pair of strings from three-colour
        /// red, and the two are read and written separately.
        /// </summary>
        private const string COLOR_MATCHING_7COLORS = "COLOR MATCHING-7COLORS";
        private const string COLOR_MATCHING_7COLORS_RED = "COLOR MATCHING-7COLORS-RED";
        private const string COLOR_MATCHING_7COLORS_GREEN = "COLOR MATCHING-7COLORS-GREEN";
        private const string COLOR_MATCHING_7COLORS_BLUE = "COLOR MATCHING-7COLORS-BLUE";
        private const string COLOR_MATCHING_7COLORS_CYAN = "COLOR MATCHING-7COLORS-CYAN";
        private const string COLOR_MATCHING_7COLORS_MAGENTA = "COLOR MATCHING-7COLORS-MAGENTA";
        private const string COLOR_MATCHING_7COLORS_YELLOW = "COLOR MATCHING-7COLORS-YELLOW";
        private const string COLOR_MATCHING_7COLORS_WHITE = "COLOR MATCHING-7COLORS-WHITE";
        /// <summary>
        /// Measured and target entries are all sent and read with the plain COLOR_MATCHING string
        /// first. Only these second strings, five measured and seven target, tell the twelve groups
        /// apart.
        /// </summary>
        private const string COLOR_MATCHING_MEASURED_MEASURED_BLACK = "COLOR MATCHING-MEASURED MODE-MEASURED DATA BLACK";
        private const string COLOR_MATCHING_MEASURED_MEASURED_RED = "COLOR MATCHING-MEASURED MODE-MEASURED DATA RED";
        private const string COLOR_MATCHING_MEASURED_MEASURED_GREEN = "COLOR MATCHING-MEASURED MODE-MEASURED DATA GREEN";
        private const string COLOR_MATCHING_MEASURED_MEASURED_BLUE = "COLOR MATCHING-MEASURED MODE-MEASURED DATA BLUE";
        private const string COLOR_MATCHING_MEASURED_MEASURED_WHITE = "COLOR MATCHING-MEASURED MODE-MEASURED DATA WHITE";
        /// <summary>
        /// The target strings cover seven colours, including cyan, magenta and yellow, while the
        /// measured strings above cover only black and the four colours red, green, blue and white.
        /// </summary>
        private const string COLOR_MATCHING_MEASURED_TARGET_RED = "COLOR MATCHING-MEASURED MODE-TARGET DATA RED";
        private const string COLOR_MATCHING_MEASURED_TARGET_GREEN = "COLOR MATCHING-MEASURED MODE-TARGET DATA GREEN";
        private const string COLOR_MATCHING_MEASURED_TARGET_BLUE = "COLOR MATCHING-MEASURED MODE-TARGET DATA BLUE";
        private const string COLOR_MATCHING_MEASURED_TARGET_CYAN = "COLOR MATCHING-MEASURED MODE-TARGET DATA CYAN";
        private const string COLOR_MATCHING_MEASURED_TARGET_MAGENTA = "COLOR MATCHING-MEASURED MODE-TARGET DATA MAGENTA";
        private const string COLOR_MATCHING_MEASURED_TARGET_YELLOW = "COLOR MATCHING-MEASURED MODE-TARGET DATA YELLOW";
        private const string COLOR_MATCHING_MEASURED_TARGET_WHITE = "COLOR MATCHING-MEASURED MODE-TARGET DATA WHITE";

        /// <summary>
        /// Holds the id passed to UpdateShowData. OpenWeb, SaveOrLoad and the projector object
        /// lookups all key on it, so they act on whichever projector was bound last.
        /// </summary>
        private string _pjObjId = string.Empty;
        /// <summary>
        /// A default controller until UpdateShowData replaces it with the one the project manager
        /// holds for the id. Every device call in this class goes through whichever instance this
        /// field holds at the time of the call.
        /// </summary>
        private ProjectorController _pjController = new ProjectorController();
        /// <summary>
        /// While true, property changes come from the device, not the user, and are neither
        /// recorded nor sent.
        /// </summary>
        private bool _isPassiveFlg = false;
        /// <summary>
        /// Display device code taken from the model info. Codes 1 and 2 raise the colour slider
        /// minimum, and code 1 alone switches gains to thousandths in both DoUpdateColorData and
        /// SendColorData. Both methods read this same field, so a value read in one unit is written
        /// back in the same unit.
        /// </summary>
        private int _displayDevice = 0;
        /// <summary>
        /// Last colour group edited by the user. It is read through UpdateColorFlag and passed to
        /// SendColorData.
        /// </summary>
        private int _updateColorFlag = 0;
        /// <summary>
        /// Edits are mirrored into this object. Before UpdateShowData finds a projector object it
        /// is a standalone instance. Values stored in it then are not copied across when the
        /// projector's own object replaces it.
        /// </summary>
        private ManualColorMatching _manualColor = new ManualColorMatching();
        /// <summary>
        /// Filled by UpdateShowData. DoUpdateColorData checks its Count to decide whether index 3
        /// means measured mode, so while the list is still empty, mode 3 reads nothing.
        /// </summary>
        private List<IIAPjCmdValueSet> _colorModeList = new List<IIAPjCmdValueSet>();
        /// <summary>
        /// Fetched only when the device supports reset; otherwise it keeps whatever it held before.
        /// </summary>
        private List<IIAPjCmdValueSet> _resetModeList = new List<IIAPjCmdValueSet>();
        /// <summary>
        /// Device picture mode name, cached by GetPictureMode and matched by name in
        /// RefreshCurrentPictureMode. Until a name has been read it matches no case there, so the
        /// label shows "---".
        /// </summary>
        private string _pictureMode = string.Empty;

        /// <summary>
        /// The generated ModeIdx setter raises a change only when the value differs. Choosing the
        /// mode that is already selected therefore neither sends it to the device nor rereads any
        /// values.
        /// </summary>
        [ObservableProperty]
        private int _modeIdx;
        /// <summary>
        /// Generated as ResetIdx. Index 1 is the only value for which a picture mode name is read
        /// and shown.
        /// </summary>
        [ObservableProperty]
        private int _resetIdx;

        /// <summary>
        /// Start values until the first read from the device. Each primary's own channel starts at
        /// 2048 and the others at 0.
        /// </summary>
        [ObservableProperty]
        private int _redR = 2048;
        /// <summary>
        /// Channels without an initializer start at 0. Field initializers bypass the generated
        /// setters, so none of these start values reach _manualColor or set a group flag.
        /// </summary>
        [ObservableProperty]
        private int _redG;
        [ObservableProperty]
        private int _redB;
        [ObservableProperty]
        private int _greenR;
        [ObservableProperty]
        private int _greenG = 2048;
        [ObservableProperty]
        private int _greenB;
        [ObservableProperty]
        private int _blueR;
        [ObservableProperty]
        private int _blueG;
        [ObservableProperty]
        private int _blueB = 2048;

        /// <summary>
        /// Seven-colour values are held apart from the three-colour ones, so loading one mode
        /// leaves the other mode's values as they were. Each secondary colour starts with its two
        /// mixing channels at 2048: cyan at G and B, magenta at R and B, and yellow at R and G.
        /// </summary>
        [ObservableProperty]
        private int _redR7 = 2048;
        [ObservableProperty]
        private int _redG7;
        [ObservableProperty]
        private int _redB7;
        [ObservableProperty]
        private int _greenR7;
        [ObservableProperty]
        private int _greenG7 = 2048;
        [ObservableProperty]
        private int _greenB7;
        [ObservableProperty]
        private int _blueR7;
        [ObservableProperty]
        private int _blueG7;
        [ObservableProperty]
        private int _blueB7 = 2048;
        [ObservableProperty]
        private int _cyanR;
        [ObservableProperty]
        private int _cyanG = 2048;
        [ObservableProperty]
        private int _cyanB = 2048;
        [ObservableProperty]
        private int _magentaR = 2048;
        [ObservableProperty]
        private int _magentaG;
        [ObservableProperty]
        private int _magentaB = 2048;
        [ObservableProperty]
        private int _yellowR = 2048;
        [ObservableProperty]
        private int _yellowG = 2048;
        [ObservableProperty]
        private int _yellowB;
        /// <summary>
        /// Three-colour white is a single value sent on its own. WhiteR, WhiteG and WhiteB below
        /// are the three seven-colour white channels, a separate set.
        /// </summary>
        [ObservableProperty]
        private int _white = 2048;
        [ObservableProperty]
        private int _whiteR = 2048;
        [ObservableProperty]
        private int _whiteG = 2048;
        [ObservableProperty]
        private int _whiteB = 2048;

        /// <summary>
        /// Measured black, like the four colours after it, has an integer luminance and two
        /// coordinates. The coordinates are shown as fractions and exchanged with the device as
        /// thousandths.
        /// </summary>
        [ObservableProperty]
        private int _blackY = 0;
        /// <summary>
        /// Coordinates start at 0.001 rather than 0 until the device values are read.
        /// </summary>
        [ObservableProperty]
        private double _blackXM = 0.001;
        [ObservableProperty]
        private double _blackYM = 0.001;

        /// <summary>
        /// The suffix M marks measured coordinates and T marks target ones, while RedY with no
        /// suffix is measured luminance. RedY, RedYM and RedYT are therefore three separate values
        /// with separate stores and groups.
        /// </summary>
        [ObservableProperty]
        private int _redY = 0;
        [ObservableProperty]
        private double _redXM = 0.001;
        [ObservableProperty]
        private double _redYM = 0.001;

        [ObservableProperty]
        private int _greenY = 0;
        [ObservableProperty]
        private double _greenXM = 0.001;
        [ObservableProperty]
        private double _greenYM = 0.001;

        [ObservableProperty]
        private int _blueY = 0;
        [ObservableProperty]
        private double _blueXM = 0.001;
        [ObservableProperty]
        private double _blueYM = 0.001;

        [ObservableProperty]
        private int _whiteY = 0;
        [ObservableProperty]
        private double _whiteXM = 0.001;
        [ObservableProperty]
        private double _whiteYM = 0.001;

        /// <summary>
        /// Gains have no initializer and start at 0, unlike the coordinates, until the first target
        /// read sets them in the unit for the current display device.
        /// </summary>
        [ObservableProperty]
        private double _redGain;
        [ObservableProperty]
        private double _redXT = 0.001;
        [ObservableProperty]
        private double _redYT = 0.001;

        [ObservableProperty]
        private double _greenGain;
        [ObservableProperty]
        private double _greenXT = 0.001;
        [ObservableProperty]
        private double _greenYT = 0.001;

        [ObservableProperty]
        private double _blueGain;
        [ObservableProperty]
        private double _blueXT = 0.001;
        [ObservableProperty]
        private double _blueYT = 0.001;

        [ObservableProperty]
        private double _cyanGain;
        [ObservableProperty]
        private double _cyanXT = 0.001;
        [ObservableProperty]
        private double _cyanYT = 0.001;

        [ObservableProperty]
        private double _magentaGain;
        [ObservableProperty]
        private double _magentaXT = 0.001;
        [ObservableProperty]
        private double _magentaYT = 0.001;

        [ObservableProperty]
        private double _yellowGain;
        [ObservableProperty]
        private double _yellowXT = 0.001;
        [ObservableProperty]
        private double _yellowYT = 0.001;

        [ObservableProperty]
        private double _whiteGain;
        [ObservableProperty]
        private double _whiteXT = 0.001;
        [ObservableProperty]
        private double _whiteYT = 0.001;

        /// <summary>
        /// Refreshed on every three-colour read. While it is false, that read skips the single
        /// white value and White keeps its earlier value.
        /// </summary>
        [ObservableProperty]
        private bool _whiteSupportFlg = false;
        /// <summary>
        /// Set in UpdateShowData. While it is false, the reset mode list is not fetched and
        /// GetColorResetMode reads nothing.
        /// </summary>
        [ObservableProperty]
        private bool _resetSupportFlg = false;
        /// <summary>
        /// Reported by the controller in UpdateShowData and only stored here for the view.
        /// </summary>
        [ObservableProperty]
        private bool _userAdjustmentDataSupportFlg = false;

        /// <summary>
        /// Integer slider defaults. UpdateShowData narrows them for display devices 1 and 2.
        /// </summary>
        [ObservableProperty]
        private int _colorMin = 0;
        /// <summary>
        /// Label for the gain column. Device 1 uses the gain text and other devices the relative-Y
        /// text; UpdateShowData and NeedUpdateLangText both reassign it.
        /// </summary>
        [ObservableProperty]
        private string _lGain = LanguageUtils.GetLanguageText("O_PJ_Color_CM_YRelative");
        /// <summary>
        /// The fractional range used for device 1 goes with the division and multiplication by
        /// COORD_RATE. The 0 to 65535 default goes with gains that are exchanged as raw integers.
        /// </summary>
        [ObservableProperty]
        private double _gainMin = 0.0;
        [ObservableProperty]
        private double _gainMax = 65535.0;
        [ObservableProperty]
        private double _gainChange = 1.0;
        /// <summary>
        /// Translated prefix followed by either the picture mode text or "---", rebuilt in full by
        /// RefreshCurrentPictureMode.
        /// </summary>
        [ObservableProperty]
        private string _currentPictureMode = string.Empty;
        /// <summary>
        /// True only while reset mode 1 is selected and the cached name is one of the recognised
        /// picture modes.
        /// </summary>
        [ObservableProperty]
        private bool _currentPictureModeIsEnabled;

        /// <summary>
        /// A plain property that raises no change notification and accepts any int. SendColorData
        /// fills no case for values outside 1 to 23. Neither this property nor SendColorData clears
        /// the value, so after a send it still names the last edited group.
        /// </summary>
        public int UpdateColorFlag
        {
            get
            {
                return _updateColorFlag;
            }
            set
            {
                _updateColorFlag = value;
            }
        }

        /// <summary>
        /// These list properties raise no change notification, and UpdateShowData assigns their
        /// backing fields directly, so bindings are not told when either list is replaced.
        /// </summary>
        public List<IIAPjCmdValueSet> ColorModeList
        {
            get
            {
                return _colorModeList;
            }
            set
            {
                _colorModeList = value;
            }
        }
        public List<IIAPjCmdValueSet> ResetModeList
        {
            get
            {
                return _resetModeList;
            }
            set
            {
                _resetModeList = value;
            }
        }

        /// <summary>
        /// Binds the view model to one projector. Call before the other loaders, because the
        /// display device, the colour mode list and the reset support flag read here decide how
        /// later reads and writes scale and which branch they take.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {

            base.UpdateShowData(strObjId);
            _pjObjId = strObjId;
            // The cast assumes the manager returns a ProjectorController for a Prj id; any other
            // controller type throws here.
            _pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, strObjId);
            // With no device attached, _displayDevice keeps its earlier value (0 on first use), so
            // the limits below stay at their integer defaults.
            if (_pjController.iiaPjDevice != null)
            {
                _displayDevice = _pjController.iiaPjDevice.RmiaModelInfo.DisplayDevice;
            }
            // Devices 1 and 2 raise the lower bound of the colour sliders from 0 to 256. Only
            // device 1 also switches the gain fields to a fractional 0.2 to 1.0 range in steps of
            // 0.001; device 2 keeps the integer 0 to 65535 range with step 1.
            ColorMin = 0;
            LGain = LanguageUtils.GetLanguageText("O_PJ_Color_CM_YRelative");
            GainMin = 0.0;
            GainMax = 65535.0;
            GainChange = 1.0;
            if (_displayDevice == 1 || _displayDevice == 2)
            {
                ColorMin = COLOR_MIN;
                if (_displayDevice == 1)
                {
                    LGain = LanguageUtils.GetLanguageText("GL_Gain");
                    GainMin = GAIN_MIN;
                    GainMax = GAIN_MAX;
                    GainChange = GAIN_CHANGE;
                }
            }

            // Nothing below runs unless the object id resolves to a ProjectorObject. In that case
            // _manualColor stays the standalone instance created with the field, and edits are not
            // stored on any projector object.
            if (MasterDataManager.Default.GetObject(_pjObjId) is ProjectorObject projectorObj)
            {
                // From here on, edits are written into the projector's stored adjustment data by
                // reference, through the OnPropertyChanged handler below.
                _manualColor = projectorObj.AdjustInfo.ManualColor;
                // This is the only place _colorModeList is filled. Its Count later decides whether
                // ModeIdx 3 takes the measured branch in DoUpdateColorData.
                _colorModeList = _pjController.GetColorModeList();
                // ResetSupportFlg and UserAdjustmentDataSupportFlg go through generated setters,
                // but no branch in OnPropertyChanged names them, so they are never stored in
                // _manualColor or recorded as edits.
                ResetSupportFlg = _pjController.IsSupportColorMatchingReset();
                // The reset mode list is only fetched when the device supports reset. Otherwise it
                // keeps its previous contents, which are empty on first use.
                if (ResetSupportFlg)
                {
                    _resetModeList = _pjController.GetResetModeList();
                }
                UserAdjustmentDataSupportFlg = _pjController.IsSupportColorMatchingUserAdjustmentData();
            }
        }

        /// <summary>
        /// Every bound property change passes through here. ModeIdx and ResetIdx always update
        /// _manualColor, but they only go to the device when the change came from the user. Every
        /// other property is ignored entirely while _isPassiveFlg is set, so values loaded from the
        /// device are not written back into _manualColor or marked as changed.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Property names are compared as plain strings, so they must match the generated
            // property names exactly. Renaming a backing field silently disconnects its branch.
            if ("ModeIdx".Equals(e.PropertyName))
            {
                // When the user picks a new mode, it is sent to the device first and then every
                // value for that mode is read back. The read-back sets _isPassiveFlg, so the
                // properties it fills do not loop back into this handler as edits.
                if (!_isPassiveFlg)
                {
                    // Sending the mode before DoUpdateColorData matters: the read-back takes its
                    // branch from ModeIdx and reads whatever the device reports for the mode it
                    // now has.
                    _pjController.SetColorMatchingMode(ModeIdx);
                    DoUpdateColorData();
                }
                // Mode is stored whether or not the change is passive, so a mode loaded from the
                // device also updates the projector's stored adjustment data.
                _manualColor.Mode = ModeIdx;
            }
            else if ("ResetIdx".Equals(e.PropertyName))
            {
                if (!_isPassiveFlg)
                {
                    // The reset mode is sent before the label is rebuilt, so
                    // RefreshCurrentPictureMode works from the ResetIdx just chosen, and
                    // GetPictureMode runs only when that new index is 1.
                    _pjController.SetColorResetMode(ResetIdx);
                    // Reset mode 1 is the only mode that shows a picture mode name, so only in
                    // that mode is the name read from the device.
                    if (ResetIdx == 1)
                    {
                        GetPictureMode();
                    }
                    // Runs even when the new reset mode is not 1, so the label falls back to "---"
                    // and is disabled.
                    RefreshCurrentPictureMode();
                }
                // These two stores come before the passive check further down, which is why they
                // run even while values are loaded from the device. Moving that check above them
                // would stop Mode and ResetMode from following device reads.
                _manualColor.ResetMode = ResetIdx;
            }
            else if (_isPassiveFlg)
            {
            }
            else if ("RedR".Equals(e.PropertyName))
            {
                // Each colour branch stores the value and records only which group changed.
                // Nothing is sent here: SendColorData sends the whole group named by
                // UpdateColorFlag. Only the last changed group is kept, so a change in another
                // group before sending replaces the earlier flag.
                _manualColor.ColorData3.RedR = RedR;
                _updateColorFlag = COLOR3_RED;
            }
            else if ("RedG".Equals(e.PropertyName))
            {
                // Example: the user moves RedG from 0 to 100. ColorData3.RedG becomes 100 and the
                // flag becomes 1. A later SendColorData(1) then sends RedR, RedG and RedB together
                // as three entries, with RedR and RedB at their current values.
                _manualColor.ColorData3.RedG = RedG;
                _updateColorFlag = COLOR3_RED;
            }
            else if ("RedB".Equals(e.PropertyName))
            {
                _manualColor.ColorData3.RedB = RedB;
                _updateColorFlag = COLOR3_RED;
            }
            else if ("GreenR".Equals(e.PropertyName))
            {
                _manualColor.ColorData3.GreenR = GreenR;
                // Example: editing RedG and then GreenR leaves the flag at 2, so a send at that
                // point carries only the green group, while ColorData3 holds both edits.
                _updateColorFlag = COLOR3_GREEN;
            }
            else if ("GreenG".Equals(e.PropertyName))
            {
                _manualColor.ColorData3.GreenG = GreenG;
                _updateColorFlag = COLOR3_GREEN;
            }
            else if ("GreenB".Equals(e.PropertyName))
            {
                _manualColor.ColorData3.GreenB = GreenB;
                _updateColorFlag = COLOR3_GREEN;
            }
            else if ("BlueR".Equals(e.PropertyName))
            {
                _manualColor.ColorData3.BlueR = BlueR;
                _updateColorFlag = COLOR3_BLUE;
            }
            else if ("BlueG".Equals(e.PropertyName))
            {
                _manualColor.ColorData3.BlueG = BlueG;
                _updateColorFlag = COLOR3_BLUE;
            }
            else if ("BlueB".Equals(e.PropertyName))
            {
                _manualColor.ColorData3.BlueB = BlueB;
                _updateColorFlag = COLOR3_BLUE;
            }
            else if ("White".Equals(e.PropertyName))
            {
                // Three-colour white is one ColorData3 field with its own group, 4.
                _manualColor.ColorData3.White = White;
                _updateColorFlag = COLOR3_WHITE;
            }
            else if ("RedR7".Equals(e.PropertyName))
            {
                // Seven-colour branches write ColorData7 and set flags 5 to 11. Red edits in the
                // two modes are therefore stored and sent separately even though the colour is the
                // same.
                _manualColor.ColorData7.RedR = RedR7;
                _updateColorFlag = COLOR7_RED;
            }
            else if ("RedG7".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.RedG = RedG7;
                _updateColorFlag = COLOR7_RED;
            }
            else if ("RedB7".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.RedB = RedB7;
                _updateColorFlag = COLOR7_RED;
            }
            else if ("GreenR7".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.GreenR = GreenR7;
                _updateColorFlag = COLOR7_GREEN;
            }
            else if ("GreenG7".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.GreenG = GreenG7;
                _updateColorFlag = COLOR7_GREEN;
            }
            else if ("GreenB7".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.GreenB = GreenB7;
                _updateColorFlag = COLOR7_GREEN;
            }
            else if ("BlueR7".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.BlueR = BlueR7;
                _updateColorFlag = COLOR7_BLUE;
            }
            else if ("BlueG7".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.BlueG = BlueG7;
                _updateColorFlag = COLOR7_BLUE;
            }
            else if ("BlueB7".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.BlueB = BlueB7;
                _updateColorFlag = COLOR7_BLUE;
            }
            else if ("CyanR".Equals(e.PropertyName))
            {
                // Cyan, magenta and yellow exist only in seven-colour mode, under groups 8 to 10.
                _manualColor.ColorData7.CyanR = CyanR;
                _updateColorFlag = COLOR7_CYAN;
            }
            else if ("CyanG".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.CyanG = CyanG;
                _updateColorFlag = COLOR7_CYAN;
            }
            else if ("CyanB".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.CyanB = CyanB;
                _updateColorFlag = COLOR7_CYAN;
            }
            else if ("MagentaR".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.MagentaR = MagentaR;
                _updateColorFlag = COLOR7_MAGENTA;
            }
            else if ("MagentaG".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.MagentaG = MagentaG;
                _updateColorFlag = COLOR7_MAGENTA;
            }
            else if ("MagentaB".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.MagentaB = MagentaB;
                _updateColorFlag = COLOR7_MAGENTA;
            }
            else if ("YellowR".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.YellowR = YellowR;
                _updateColorFlag = COLOR7_YELLOW;
            }
            else if ("YellowG".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.YellowG = YellowG;
                _updateColorFlag = COLOR7_YELLOW;
            }
            else if ("YellowB".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.YellowB = YellowB;
                _updateColorFlag = COLOR7_YELLOW;
            }
            else if ("WhiteR".Equals(e.PropertyName))
            {
                // Seven-colour white has three channels under flag 11, unlike the single
                // three-colour White under flag 4.
                _manualColor.ColorData7.WhiteR = WhiteR;
                _updateColorFlag = COLOR7_WHITE;
            }
            else if ("WhiteG".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.WhiteG = WhiteG;
                _updateColorFlag = COLOR7_WHITE;
            }
            else if ("WhiteB".Equals(e.PropertyName))
            {
                _manualColor.ColorData7.WhiteB = WhiteB;
                _updateColorFlag = COLOR7_WHITE;
            }
            else if ("BlackY".Equals(e.PropertyName))
            {
                // Measured-data luminance values are stored as integers, while the coordinates are
                // stored as fractions. Conversion to the device's integer form happens only in
                // SendColorData.
                _manualColor.Measure.MeasureData.BlackY = BlackY;
                _updateColorFlag = MEASURE_BLACK;
            }
            else if ("BlackXM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.BlackCoordX = BlackXM;
                _updateColorFlag = MEASURE_BLACK;
            }
            else if ("BlackYM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.BlackCoordY = BlackYM;
                _updateColorFlag = MEASURE_BLACK;
            }
            else if ("RedY".Equals(e.PropertyName))
            {
                // RedY here is measured luminance, stored as an int. It is a different value from
                // the coordinates RedYM and RedYT and goes to a different field.
                _manualColor.Measure.MeasureData.RedY = RedY;
                _updateColorFlag = MEASURE_RED;
            }
            else if ("RedXM".Equals(e.PropertyName))
            {
                // Example: typing 0.64 into RedXM stores 0.64 in MeasureData.RedCoordX and sets
                // flag 13. SendColorData(13) then sends RedY, 640 and RedYM times 1000.
                _manualColor.Measure.MeasureData.RedCoordX = RedXM;
                _updateColorFlag = MEASURE_RED;
            }
            else if ("RedYM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.RedCoordY = RedYM;
                _updateColorFlag = MEASURE_RED;
            }
            else if ("GreenY".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.GreenY = GreenY;
                _updateColorFlag = MEASURE_GREEN;
            }
            else if ("GreenXM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.GreenCoordX = GreenXM;
                _updateColorFlag = MEASURE_GREEN;
            }
            else if ("GreenYM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.GreenCoordY = GreenYM;
                _updateColorFlag = MEASURE_GREEN;
            }
            else if ("BlueY".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.BlueY = BlueY;
                _updateColorFlag = MEASURE_BLUE;
            }
            else if ("BlueXM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.BlueCoordX = BlueXM;
                _updateColorFlag = MEASURE_BLUE;
            }
            else if ("BlueYM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.BlueCoordY = BlueYM;
                _updateColorFlag = MEASURE_BLUE;
            }
            else if ("WhiteY".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.WhiteY = WhiteY;
                _updateColorFlag = MEASURE_WHITE;
            }
            else if ("WhiteXM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.WhiteCoordX = WhiteXM;
                _updateColorFlag = MEASURE_WHITE;
            }
            else if ("WhiteYM".Equals(e.PropertyName))
            {
                _manualColor.Measure.MeasureData.WhiteCoordY = WhiteYM;
                _updateColorFlag = MEASURE_WHITE;
            }
            else if ("RedGain".Equals(e.PropertyName))
            {
                // TarData.*G fields receive the gain in the units shown on screen: a fraction for
                // device 1, a raw integer otherwise.
                _manualColor.Measure.TarData.RedG = RedGain;
                _updateColorFlag = TARGET_RED;
            }
            else if ("RedXT".Equals(e.PropertyName))
            {
                // Target coordinates go to TarData, apart from the measured coordinates in
                // MeasureData, so one colour can hold a measured point and a target point at the
                // same time.
                _manualColor.Measure.TarData.RedCoordX = RedXT;
                _updateColorFlag = TARGET_RED;
            }
            else if ("RedYT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.RedCoordY = RedYT;
                _updateColorFlag = TARGET_RED;
            }
            else if ("GreenGain".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.GreenG = GreenGain;
                _updateColorFlag = TARGET_GREEN;
            }
            else if ("GreenXT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.GreenCoordX = GreenXT;
                _updateColorFlag = TARGET_GREEN;
            }
            else if ("GreenYT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.GreenCoordY = GreenYT;
                _updateColorFlag = TARGET_GREEN;
            }
            else if ("BlueGain".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.BlueG = BlueGain;
                _updateColorFlag = TARGET_BLUE;
            }
            else if ("BlueXT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.BlueCoordX = BlueXT;
                _updateColorFlag = TARGET_BLUE;
            }
            else if ("BlueYT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.BlueCoordY = BlueYT;
                _updateColorFlag = TARGET_BLUE;
            }
            else if ("CyanGain".Equals(e.PropertyName))
            {
                // Cyan, magenta and yellow have target data only. No measured branch exists for
                // them, and their flags are 20 to 22.
                _manualColor.Measure.TarData.CyanG = CyanGain;
                _updateColorFlag = TARGET_CYAN;
            }
            else if ("CyanXT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.CyanCoordX = CyanXT;
                _updateColorFlag = TARGET_CYAN;
            }
            else if ("CyanYT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.CyanCoordY = CyanYT;
                _updateColorFlag = TARGET_CYAN;
            }
            else if ("MagentaGain".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.MagentaG = MagentaGain;
                _updateColorFlag = TARGET_MAGENTA;
            }
            else if ("MagentaXT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.MagentaCoordX = MagentaXT;
                _updateColorFlag = TARGET_MAGENTA;
            }
            else if ("MagentaYT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.MagentaCoordY = MagentaYT;
                _updateColorFlag = TARGET_MAGENTA;
            }
            else if ("YellowGain".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.YellowG = YellowGain;
                _updateColorFlag = TARGET_YELLOW;
            }
            else if ("YellowXT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.YellowCoordX = YellowXT;
                _updateColorFlag = TARGET_YELLOW;
            }
            else if ("YellowYT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.YellowCoordY = YellowYT;
                _updateColorFlag = TARGET_YELLOW;
            }
            else if ("WhiteGain".Equals(e.PropertyName))
            {
                // Target white is the last group, 23. A later SendColorData(23) sends WhiteGain,
                // WhiteXT and WhiteYT together, whichever of them changed.
                _manualColor.Measure.TarData.WhiteG = WhiteGain;
                _updateColorFlag = TARGET_WHITE;
            }
            else if ("WhiteXT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.WhiteCoordX = WhiteXT;
                _updateColorFlag = TARGET_WHITE;
            }
            else if ("WhiteYT".Equals(e.PropertyName))
            {
                _manualColor.Measure.TarData.WhiteCoordY = WhiteYT;
                _updateColorFlag = TARGET_WHITE;
            }

        }
        /// <summary>
        /// Rebuilds the texts that depend on language. Display device 2 matches neither branch and
        /// keeps its current gain label. It uses the display device recorded by UpdateShowData.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            if (_displayDevice == 0)
            {
                // Device 0 gets the same text that UpdateShowData sets as the default.
                LGain = LanguageUtils.GetLanguageText("O_PJ_Color_CM_YRelative");
            }
            else if (_displayDevice == 1)
            {
                // Device 1 keeps the gain text that matches its fractional 0.2 to 1.0 range.
                LGain = LanguageUtils.GetLanguageText("GL_Gain");
            }
            // The picture mode label is made of two translated parts, so it is rebuilt in full in
            // the new language.
            RefreshCurrentPictureMode();
        }

        /// <summary>
        /// Opens the user adjustment data dialog for the current mode. A true result is broadcast
        /// as ImportPrjEnd with an empty payload so other listeners can reload the imported data.
        /// </summary>
        [RelayCommand]
        public void SaveOrLoad(object obj)
        {
            // ShowDialog returns a nullable bool, so only an explicit true leads to the broadcast;
            // a dialog closed with false or null changes nothing here. The dialog receives the
            // current ModeIdx and the bound object id.
            if (new UserAdjustmentDataPopWindow(ModeIdx, _pjObjId).ShowDialog() == true)
            {
                // The payload is an empty string sent with the ImportPrjEnd token on the default
                // weak-reference messenger. Only recipients registered for string messages on that
                // token receive it.
                WeakReferenceMessenger.Default.Send("", MessageToken.ImportPrjEnd);
            }
        }

        /// <summary>
        /// Asks the device to reset the current mode's values and then reads them back. The passive
        /// flag keeps the read-back from being recorded as user edits. DoUpdateColorData sets and
        /// clears the flag too, so the flag is already false before the last line here.
        /// </summary>
        [RelayCommand]
        public void ResetColor(object obj)
        {
            _isPassiveFlg = true;
            // ModeIdx decides both which mode the device resets and which mode DoUpdateColorData
            // reads back afterwards.
            _pjController.ResetColor(ModeIdx);
            DoUpdateColorData();
            _isPassiveFlg = false;
        }

        /// <summary>
        /// Opens the projector's web page in the default browser. Nothing happens if the object id
        /// does not resolve to a projector.
        /// </summary>
        [RelayCommand]
        public void OpenWeb(object obj)
        {
            if (MasterDataManager.Default.GetObject(_pjObjId) is ProjectorObject projectorObj)
            {
                // The scheme is fixed to http, and no port or path is added after the address.
                string url ="http://";
                // Credentials are put in the URL only when both the user id and the password are
                // non-empty.
                if(!string.IsNullOrEmpty(projectorObj.ProjectorInfo.UserId) && !string.IsNullOrEmpty(projectorObj.ProjectorInfo.Password))
                {
                    // Both parts are URL-encoded so that characters such as ':' or '@' in them do
                    // not change how the URL's user-info and host are parsed.
                    url += HttpUtility.UrlEncode(projectorObj.ProjectorInfo.UserId) 
                        + ":" 
                        + HttpUtility.UrlEncode(projectorObj.ProjectorInfo.Password) 
                        + "@";
                }
                // The stored IP address is appended as it is, without encoding.
                url += projectorObj.ProjectorInfo.IpAddress;
                // UseShellExecute must be true on .NET Core and later for a URL to open in the
                // default browser. Without it, Process.Start tries to run the URL as a file.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
        }
        /// <summary>
        /// Replies true unconditionally, so this page never blocks closing.
        /// </summary>
        protected void CheckCanbeClose(RequestMessage<bool> message)
        {
            message.Reply(true);
        }

        /// <summary>
        /// Loads the device's current matching mode into ModeIdx without sending it back or
        /// triggering a full read. _manualColor.Mode is still updated, because that assignment sits
        /// outside the passive check.
        /// </summary>
        public void GetColorMatchingMode()
        {
            _isPassiveFlg = true;
            IIAPjCmdValueSet? currentMode = _pjController.GetColorMatchingMode();
            // When the device gives no mode, ModeIdx keeps its previous value.
            if (currentMode.HasValue)
            {
                // ModeIdx takes valueIdx directly. The same number is what SetColorMatchingMode
                // sends on a user change and what picks the branch in DoUpdateColorData. A caller
                // that wants this mode's values loaded calls DoUpdateColorData itself.
                ModeIdx = currentMode.Value.valueIdx;
            }
            _isPassiveFlg = false;
        }
        /// <summary>
        /// Loads the current reset mode. When reset is not supported, nothing is read and ResetIdx
        /// and the picture mode label stay as they are.
        /// </summary>
        public void GetColorResetMode()
        {
            // The flag is set before the support check, so the last line clears it on both paths.
            _isPassiveFlg = true;
            if (ResetSupportFlg)
            {
                IIAPjCmdValueSet? currentMode = _pjController.GetColorResetMode();
                if (currentMode.HasValue)
                {
                    // Because this assignment is passive, the ResetIdx branch in OnPropertyChanged
                    // stores ResetMode but skips its picture mode steps, so those steps are
                    // repeated here.
                    ResetIdx = currentMode.Value.valueIdx;
                    // Same rule as the user path: the picture mode is read only for reset mode 1.
                    if (ResetIdx == 1)
                    {
                        GetPictureMode();
                    }
                    RefreshCurrentPictureMode();
                }
            }
            _isPassiveFlg = false;
        }
        /// <summary>
        /// Caches the device's picture mode name for RefreshCurrentPictureMode. When the device
        /// returns nothing, the previously cached name stays in place.
        /// </summary>
        private void GetPictureMode()
        {
            // Called only from the two paths where ResetIdx is 1, the user change and the passive
            // load.
            IIAPjCmdValueSet? currentPictureMode = _pjController.GetPictureMode();
            if (currentPictureMode.HasValue)
            {
                // The name rather than the index is cached, because RefreshCurrentPictureMode
                // matches on names.
                _pictureMode = currentPictureMode.Value.valueName;
            }
        }

        /// <summary>
        /// Builds the label as a translated prefix plus the picture mode name, and enables the
        /// label only in reset mode 1 for a recognised name. Any unknown name, or any other reset
        /// mode, shows "---" and disables it. The case strings must match the device's value names
        /// exactly, including spaces and hyphens such as "DIGITAL ART" and "DCI-P3".
        /// </summary>
        private void RefreshCurrentPictureMode()
        {
            // The prefix is assigned first and the suffix is appended with +=, so each rebuild
            // sets the property twice, first to the prefix alone. Example: with _pictureMode
            // "CINEMA", reset mode 1 gives the prefix plus the cinema text and enables the label.
            // Reset mode 0 with the same name gives the prefix plus "---" and disables it.
            CurrentPictureMode = LanguageUtils.GetLanguageText("O_PJ_Color_CM_Reset_CurrentPictureMode");
            // The cached name is left in place while another reset mode is shown. Only ResetIdx
            // decides whether it is displayed.
            if (ResetIdx == 1)
            {
                switch (_pictureMode)
                {
                    case "NATURAL":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_Natural");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "STANDARD":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_Standard");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "DYNAMIC":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_Dynamic");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "CINEMA":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_Cinema");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "GRAPHIC":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_Graphic");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "DICOM":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_DICOM");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "DIGITAL ART":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_DigitalArt");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "USER":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_User");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "REC709":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_Rec709");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "REC2020":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_Rec2020");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    case "DCI-P3":
                        CurrentPictureMode += LanguageUtils.GetLanguageText("O_PJ_Color_PictureMode_DCIP3");
                        CurrentPictureModeIsEnabled = true;
                        break;
                    default:
                        // Any name not listed falls here, including one that differs from a case
                        // only in letter case or spacing.
                        CurrentPictureMode += "---";
                        CurrentPictureModeIsEnabled = false;
                        break;
                }
            }
            else
            {
                CurrentPictureMode += "---";
                CurrentPictureModeIsEnabled = false;
            }
        }

        /// <summary>
        /// Reads every value of the current mode from the device into the bound properties. The
        /// whole read runs inside the progress dialog, with _isPassiveFlg held so the assignments
        /// are not recorded as edits. ModeIdx 1 is three colours, 2 is seven colours, and 3 or 4 is
        /// measured mode.
        /// </summary>
        public void DoUpdateColorData()
        {
            _isPassiveFlg = true;
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // Each GetColors result replaces dataList in turn. A null result and a result of
                // the wrong length are both skipped by the checks after each call.
                List<IIAPjCmdValueSetOther> dataList = new List<IIAPjCmdValueSetOther>();
                // ModeIdx is read when the callback runs. On the user path, that is after
                // SetColorMatchingMode has sent the new mode.
                if (ModeIdx == 1)
                {
                    dataList = _pjController.GetColors(COLOR_MATCHING_3COLORS, COLOR_MATCHING_3COLORS_RED);
                    // A group is applied only if the device returns exactly three entries. Any
                    // other count, or null, leaves all three properties unchanged.
                    if (dataList != null && dataList.Count == 3)
                    {
                        // Each entry is applied only when its Type is 1, so a partial reply
                        // updates only some components and keeps the rest.
                        if (dataList[0].Type == 1)
                        {
                            // Example: a reply of (Type 1, 1800), (Type 0, 5), (Type 1, 0) sets
                            // RedR to 1800 and RedB to 0 and leaves RedG as it was.
                            RedR = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            RedG = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            RedB = dataList[2].Value;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    // Green and blue are requested whatever happened with red, so one failed group
                    // leaves only its own three values unchanged.
                    dataList = _pjController.GetColors(COLOR_MATCHING_3COLORS, COLOR_MATCHING_3COLORS_GREEN);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            GreenR = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            GreenG = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            GreenB = dataList[2].Value;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING_3COLORS, COLOR_MATCHING_3COLORS_BLUE);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            BlueR = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            BlueG = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            BlueB = dataList[2].Value;
                        }
                    }
                    // The white support flag is refreshed on every three-colour read, so the white
                    // control follows the device each time the mode is loaded.
                    WhiteSupportFlg = _pjController.IsSupport3ColorsWhite();
                    if (WhiteSupportFlg)
                    {
                        dataList = new List<IIAPjCmdValueSetOther>();
                        dataList = _pjController.GetColors(COLOR_MATCHING_3COLORS, COLOR_MATCHING_3COLORS_WHITE);
                        // Three-colour white is a single value, so exactly one entry is expected
                        // here rather than three.
                        if (dataList != null && dataList.Count == 1 && dataList[0].Type == 1)
                        {
                            White = dataList[0].Value;
                        }
                    }
                }
                else if (ModeIdx == 2)
                {
                    // The seven groups are read in the order red, green, blue, cyan, magenta,
                    // yellow, white. Each is applied on its own, so a failed group leaves only its
                    // three values unchanged and the rest still update.
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING_7COLORS, COLOR_MATCHING_7COLORS_RED);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            RedR7 = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            RedG7 = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            RedB7 = dataList[2].Value;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING_7COLORS, COLOR_MATCHING_7COLORS_GREEN);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            GreenR7 = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            GreenG7 = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            GreenB7 = dataList[2].Value;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING_7COLORS, COLOR_MATCHING_7COLORS_BLUE);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            BlueR7 = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            BlueG7 = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            BlueB7 = dataList[2].Value;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING_7COLORS, COLOR_MATCHING_7COLORS_CYAN);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            CyanR = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            CyanG = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            CyanB = dataList[2].Value;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING_7COLORS, COLOR_MATCHING_7COLORS_MAGENTA);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            MagentaR = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            MagentaG = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            MagentaB = dataList[2].Value;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING_7COLORS, COLOR_MATCHING_7COLORS_YELLOW);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            YellowR = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            YellowG = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            YellowB = dataList[2].Value;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING_7COLORS, COLOR_MATCHING_7COLORS_WHITE);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            WhiteR = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            WhiteG = dataList[1].Value;
                        }
                        if (dataList[2].Type == 1)
                        {
                            WhiteB = dataList[2].Value;
                        }
                    }
                }
                else if ((ModeIdx == 3 && _colorModeList.Count == 4) || ModeIdx == 4)
                {
                    // Entered for ModeIdx 4, or for ModeIdx 3 only when the mode list has exactly
                    // four entries. Otherwise index 3, like 0 or any index above 4, matches no
                    // branch, and the callback reads nothing although the progress dialog still
                    // runs.
                    dataList = new List<IIAPjCmdValueSetOther>();
                    // Five measured groups are read first and then seven target groups, each with
                    // its own GetColors call, so measured mode takes twelve reads in all.
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_MEASURED_BLACK);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            // Luminance is taken unscaled; only the two coordinates are divided by
                            // COORD_RATE.
                            BlackY = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            // The device returns chromaticity in thousandths. For example, 312
                            // becomes 0.312. The cast to double keeps the integer division from
                            // dropping the fraction.
                            BlackXM = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            BlackYM = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_MEASURED_RED);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            RedY = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            RedXM = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            RedYM = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_MEASURED_GREEN);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            GreenY = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            GreenXM = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            GreenYM = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_MEASURED_BLUE);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            BlueY = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            BlueXM = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            BlueYM = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_MEASURED_WHITE);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            WhiteY = dataList[0].Value;
                        }
                        if (dataList[1].Type == 1)
                        {
                            WhiteXM = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            WhiteYM = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    // In target groups entry 0 is a gain, not a luminance, and how it is scaled
                    // depends on the display device.
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_TARGET_RED);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            // Only device 1 reports gain in thousandths: 850 becomes 0.85, within
                            // the 0.2 to 1.0 range set for that device. Other devices use the raw
                            // integer value, with 0 to 65535 as the slider range.
                            if (_displayDevice == 1)
                            {
                                RedGain = dataList[0].Value / (double)COORD_RATE;
                            }
                            else
                            {
                                RedGain = dataList[0].Value;
                            }
                        }
                        if (dataList[1].Type == 1)
                        {
                            // Target coordinates are in thousandths for every display device; only
                            // the scaling of the gain changes with the device.
                            RedXT = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            RedYT = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_TARGET_GREEN);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            if (_displayDevice == 1)
                            {
                                GreenGain = dataList[0].Value / (double)COORD_RATE;
                            }
                            else
                            {
                                GreenGain = dataList[0].Value;
                            }
                        }
                        if (dataList[1].Type == 1)
                        {
                            GreenXT = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            GreenYT = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_TARGET_BLUE);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            if (_displayDevice == 1)
                            {
                                BlueGain = dataList[0].Value / (double)COORD_RATE;
                            }
                            else
                            {
                                BlueGain = dataList[0].Value;
                            }
                        }
                        if (dataList[1].Type == 1)
                        {
                            BlueXT = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            BlueYT = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_TARGET_CYAN);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            if (_displayDevice == 1)
                            {
                                CyanGain = dataList[0].Value / (double)COORD_RATE;
                            }
                            else
                            {
                                CyanGain = dataList[0].Value;
                            }
                        }
                        if (dataList[1].Type == 1)
                        {
                            CyanXT = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            CyanYT = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_TARGET_MAGENTA);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            if (_displayDevice == 1)
                            {
                                MagentaGain = dataList[0].Value / (double)COORD_RATE;
                            }
                            else
                            {
                                MagentaGain = dataList[0].Value;
                            }
                        }
                        if (dataList[1].Type == 1)
                        {
                            MagentaXT = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            MagentaYT = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_TARGET_YELLOW);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            if (_displayDevice == 1)
                            {
                                YellowGain = dataList[0].Value / (double)COORD_RATE;
                            }
                            else
                            {
                                YellowGain = dataList[0].Value;
                            }
                        }
                        if (dataList[1].Type == 1)
                        {
                            YellowXT = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            YellowYT = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                    dataList = new List<IIAPjCmdValueSetOther>();
                    // White is the last target group read. After it the callback ends, and the
                    // caller clears the passive flag once the dialog returns.
                    dataList = _pjController.GetColors(COLOR_MATCHING, COLOR_MATCHING_MEASURED_TARGET_WHITE);
                    if (dataList != null && dataList.Count == 3)
                    {
                        if (dataList[0].Type == 1)
                        {
                            if (_displayDevice == 1)
                            {
                                WhiteGain = dataList[0].Value / (double)COORD_RATE;
                            }
                            else
                            {
                                WhiteGain = dataList[0].Value;
                            }
                        }
                        if (dataList[1].Type == 1)
                        {
                            WhiteXT = dataList[1].Value / (double)COORD_RATE;
                        }
                        if (dataList[2].Type == 1)
                        {
                            WhiteYT = dataList[2].Value / (double)COORD_RATE;
                        }
                    }
                }
            }, () =>
            {
            }, "", "", false);
            // Cleared only after the progress dialog returns, so every assignment made inside it
            // is treated as passive.
            _isPassiveFlg = false;
        }

        /// <summary>
        /// Sends one colour group to the device. colorFlg takes the values recorded in
        /// UpdateColorFlag. Every group is sent whole, always as three entries except three-colour
        /// white, which is one entry. Every entry is marked Type 1, matching the check on the read
        /// side. A flag that matches no case, including 0, leaves both type strings empty and sends
        /// the three default entries created at the top.
        /// </summary>
        public void SendColorData(int colorFlg)
        {
            IIAPjCmdValueSetOther[] dataList = new IIAPjCmdValueSetOther[3];
            IIAPjCmdValueSetOther temp = new IIAPjCmdValueSetOther();
            string firstType = string.Empty;
            string secondType = string.Empty;
            // Example: SendColorData(13) takes the MEASURE_RED case. It pairs COLOR_MATCHING with
            // the measured red string and sends RedY unchanged and RedXM and RedYM multiplied by
            // 1000.
            switch (colorFlg)
            {
                case COLOR3_RED:
                    firstType = COLOR_MATCHING_3COLORS;
                    secondType = COLOR_MATCHING_3COLORS_RED;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    // Entry positions match the read side: index 0 is the R channel, 1 the G
                    // channel and 2 the B channel, the same slots DoUpdateColorData assigns from.
                    temp.Type = 1;
                    temp.Value = RedR;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = RedG;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = RedB;
                    dataList[2] = temp;
                    break;
                case COLOR3_GREEN:
                    firstType = COLOR_MATCHING_3COLORS;
                    secondType = COLOR_MATCHING_3COLORS_GREEN;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = GreenR;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = GreenG;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = GreenB; dataList[2] = temp;
                    break;
                case COLOR3_BLUE:
                    firstType = COLOR_MATCHING_3COLORS;
                    secondType = COLOR_MATCHING_3COLORS_BLUE;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = BlueR;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = BlueG;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = BlueB; dataList[2] = temp;
                    break;
                case COLOR3_WHITE:
                    firstType = COLOR_MATCHING_3COLORS;
                    secondType = COLOR_MATCHING_3COLORS_WHITE;
                    dataList = new IIAPjCmdValueSetOther[1];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = White;
                    dataList[0] = temp;
                    break;
                case COLOR7_RED:
                    firstType = COLOR_MATCHING_7COLORS;
                    secondType = COLOR_MATCHING_7COLORS_RED;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    // Seven-colour red sends RedR7, RedG7 and RedB7 under the 7COLORS strings,
                    // never the three-colour properties.
                    temp.Type = 1;
                    temp.Value = RedR7;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = RedG7;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = RedB7;
                    dataList[2] = temp;
                    break;
                case COLOR7_GREEN:
                    firstType = COLOR_MATCHING_7COLORS;
                    secondType = COLOR_MATCHING_7COLORS_GREEN;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = GreenR7;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = GreenG7;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = GreenB7;
                    dataList[2] = temp;
                    break;
                case COLOR7_BLUE:
                    firstType = COLOR_MATCHING_7COLORS;
                    secondType = COLOR_MATCHING_7COLORS_BLUE;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = BlueR7;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = BlueG7;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = BlueB7;
                    dataList[2] = temp;
                    break;
                case COLOR7_CYAN:
                    firstType = COLOR_MATCHING_7COLORS;
                    secondType = COLOR_MATCHING_7COLORS_CYAN;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    // Cyan's entries keep the same R, G, B order as the primaries, with G and B
                    // the mixing channels.
                    temp.Value = CyanR;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = CyanG;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = CyanB;
                    dataList[2] = temp;
                    break;
                case COLOR7_MAGENTA:
                    firstType = COLOR_MATCHING_7COLORS;
                    secondType = COLOR_MATCHING_7COLORS_MAGENTA;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = MagentaR;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = MagentaG;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = MagentaB;
                    dataList[2] = temp;
                    break;
                case COLOR7_YELLOW:
                    firstType = COLOR_MATCHING_7COLORS;
                    secondType = COLOR_MATCHING_7COLORS_YELLOW;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = YellowR;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = YellowG;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = YellowB;
                    dataList[2] = temp;
                    break;
                case COLOR7_WHITE:
                    firstType = COLOR_MATCHING_7COLORS;
                    secondType = COLOR_MATCHING_7COLORS_WHITE;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = WhiteR;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = WhiteG;
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = WhiteB;
                    dataList[2] = temp;
                    break;
                case MEASURE_BLACK:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_MEASURED_BLACK;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    // BlackY is already an int, so luminance goes out unscaled, just as it came
                    // in.
                    temp.Value = BlackY;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    // Coordinates go back to the device as integer thousandths. The cast
                    // truncates, so 0.3129 is sent as 312.
                    temp.Value = (int)(BlackXM * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(BlackYM * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case MEASURE_RED:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_MEASURED_RED;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = RedY;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    // Example: RedXM 0.64 gives 640 here, and DoUpdateColorData turns 640 back
                    // into 0.64.
                    temp.Value = (int)(RedXM * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(RedYM * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case MEASURE_GREEN:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_MEASURED_GREEN;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = GreenY;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(GreenXM * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(GreenYM * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case MEASURE_BLUE:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_MEASURED_BLUE;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = BlueY;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(BlueXM * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(BlueYM * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case MEASURE_WHITE:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_MEASURED_WHITE;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = WhiteY;
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(WhiteXM * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(WhiteYM * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case TARGET_RED:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_TARGET_RED;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    // The gain is scaled the same way it was read: multiplied by 1000 for device 1
                    // (0.85 becomes 850) and sent as a plain integer for others. This branch must
                    // stay in step with the one in DoUpdateColorData, or the values will be off by
                    // a factor of 1000.
                    if (_displayDevice == 1)
                    {
                        temp.Value = (int)(RedGain * COORD_RATE);
                    }
                    else
                    {
                        // For other devices the cast drops any fraction, so a gain of 1200.7 is
                        // sent as 1200.
                        temp.Value = (int)RedGain;
                    }
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    // Target coordinates are scaled by 1000 for every device; only the gain above
                    // depends on _displayDevice.
                    temp.Value = (int)(RedXT * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(RedYT * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case TARGET_GREEN:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_TARGET_GREEN;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    if (_displayDevice == 1)
                    {
                        temp.Value = (int)(GreenGain * COORD_RATE);
                    }
                    else
                    {
                        temp.Value = (int)GreenGain;
                    }
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(GreenXT * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(GreenYT * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case TARGET_BLUE:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_TARGET_BLUE;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    if (_displayDevice == 1)
                    {
                        temp.Value = (int)(BlueGain * COORD_RATE);
                    }
                    else
                    {
                        temp.Value = (int)BlueGain;
                    }
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(BlueXT * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(BlueYT * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case TARGET_CYAN:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_TARGET_CYAN;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    if (_displayDevice == 1)
                    {
                        temp.Value = (int)(CyanGain * COORD_RATE);
                    }
                    else
                    {
                        temp.Value = (int)CyanGain;
                    }
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(CyanXT * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(CyanYT * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case TARGET_MAGENTA:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_TARGET_MAGENTA;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    if (_displayDevice == 1)
                    {
                        temp.Value = (int)(MagentaGain * COORD_RATE);
                    }
                    else
                    {
                        temp.Value = (int)MagentaGain;
                    }
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(MagentaXT * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(MagentaYT * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case TARGET_YELLOW:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_TARGET_YELLOW;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    if (_displayDevice == 1)
                    {
                        temp.Value = (int)(YellowGain * COORD_RATE);
                    }
                    else
                    {
                        temp.Value = (int)YellowGain;
                    }
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(YellowXT * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(YellowYT * COORD_RATE);
                    dataList[2] = temp;
                    break;
                case TARGET_WHITE:
                    firstType = COLOR_MATCHING;
                    secondType = COLOR_MATCHING_MEASURED_TARGET_WHITE;
                    dataList = new IIAPjCmdValueSetOther[3];
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    if (_displayDevice == 1)
                    {
                        // Example: on device 1, WhiteGain 0.5 is sent as 500; on device 0,
                        // WhiteGain 40000 is sent as 40000.
                        temp.Value = (int)(WhiteGain * COORD_RATE);
                    }
                    else
                    {
                        temp.Value = (int)WhiteGain;
                    }
                    dataList[0] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    temp.Value = (int)(WhiteXT * COORD_RATE);
                    dataList[1] = temp;
                    temp = new IIAPjCmdValueSetOther();
                    temp.Type = 1;
                    // WhiteYT is scaled like every target coordinate. With this case, every flag
                    // from 1 to 23 has its own case, and any other value reaches SetColors with
                    // empty type strings.
                    temp.Value = (int)(WhiteYT * COORD_RATE);
                    dataList[2] = temp;
                    break;
            }
            // The first string selects the command group and the second the colour within it. Both
            // must be the same constants used to read that group.
            _pjController.SetColors(firstType, secondType, dataList);
        }
    }
}
