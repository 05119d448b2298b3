/*
 * Backs a projector's lens adjustment page: it shows vertical and horizontal lens shift and lens
 * zoom, each with a range, and pushes every user change to the 3D view. Loaded must run first; it
 * looks up the projector model and lens in the loaded model data to fill the ranges in the shared
 * ProjectorObject.AdjustInfo, clamps the stored values into them, and then subscribes to
 * lens-shift validity messages. Each change to a bound value is written back into that same
 * ProjectorObject and then sent as an UpdateProjectorMsg keyed by ObjectId. Unloaded drops the
 * subscription.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using Microsoft.Extensions.DependencyInjection;
using LorviZa.CommunicationMsg;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.Utilities;
using LorviZa.IntegratedImageAdjust;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio;
using IIAService;
using ProjectorSettingSimulator.ProjectorModel;
using ProjectorSettingSimulator.ProjectorModel.Json.LensData;
using ProjectorSettingSimulator.ProjectorModel.Json;
using Wpf.Ui.Common;
using GarvoLio.Enumeration;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    public partial class Projector3DSimLensAdjustViewModel : BasePageViewModel
    {
        /// <summary>
        /// Set only when the master data entry for ObjectId is a ProjectorObject; otherwise it
        /// stays null.
        /// </summary>
        private ProjectorObject _projectorObj;
        private ToolsMsg toolsMsg;
        // LensShift
        [ObservableProperty] private double _verShift;
        /// <summary>
        /// Range bounds for the bound values; they are copied from AdjustInfo by
        /// SetLensShiftAndZoomMaxMin.
        /// </summary>
        [ObservableProperty] private double _verShiftMin;
        [ObservableProperty] private double _verShiftMax;
        [ObservableProperty] private double _horShift;
        [ObservableProperty] private double _horShiftMin;
        [ObservableProperty] private double _horShiftMax;
        // LensZoom
        [ObservableProperty] private double _lensZoom;
        [ObservableProperty] private double _lensZoomMin;
        [ObservableProperty] private double _lensZoomMax;
        /// <summary>
        /// Initial state is the green "valid" look with the text "OK", shown until the first
        /// validity callback or message arrives.
        /// </summary>
        [ObservableProperty] private SymbolRegular _hintMsgIcon = SymbolRegular.CheckboxChecked24;
        [ObservableProperty] private Brush  _iconColor = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#00CC7E"));
        [ObservableProperty] private string _lensShiftStateMsg = "OK";
        public Projector3DSimLensAdjustViewModel()
        {
            IsActive = true;
            // ObjectId comes from the base class and must already be set here, because the
            // projector is resolved only once, in the constructor.
            toolsMsg = CommunicationMsgManager.Default.GetMessage<ToolsMsg>();
            BaseObject obj = MasterDataManager.Default.GetObject(ObjectId);
            if (obj is ProjectorObject)
            {
                _projectorObj  = obj as ProjectorObject;
            }
        }
        /// <summary>
        /// The toolkit raises this for every generated property, so the case labels must match the
        /// generated names VerShift, HorShift and LensZoom. A setter that writes the same value
        /// raises nothing, so no message is sent.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case "VerShift":
                    this._projectorObj.AdjustInfo.LensShiftV = VerShift;
                    if (_projectorObj != null)
                    {
                        // The whole ProjectorObject is sent with a type that names the field that
                        // changed.
                        CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>()
                            .WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_LensShiftV, ObjectId, _projectorObj);
                    }
                    break;
                case "HorShift":
                    this._projectorObj.AdjustInfo.LensShiftH = HorShift;
                    if (_projectorObj != null)
                    {
                        CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>()
                            .WpfCallUnityCommonSend(
                                UpdateProjectorMsgType.UpdateProjectorMsgType_LensShiftH,
                                ObjectId,
                                _projectorObj);
                    }
                    break;
                case "LensZoom":
                    this._projectorObj.AdjustInfo.LensZoom = LensZoom;
                    // The lens/type object is read, changed and assigned back, so the new zoom
                    // takes effect whether the property returns a copy or a reference.
                    var tmp = _projectorObj.ProjectorAndLensTypeObject;
                    tmp.Zoom = LensZoom;
                    _projectorObj.ProjectorAndLensTypeObject = tmp;
                    if (_projectorObj != null)
                    {
                        CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>()
                            .WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_LensZoom, ObjectId, _projectorObj);
                    }

                    break;
            }
        }

        /// <summary>
        /// Get Lens Shift and Zoom Range (e.g Max, Min)
        /// and check Lens Shift and Zoom Range (e.g Max, Min) of each Device is In range of parameter or not.
        /// </summary>
        public void SetLensShiftAndZoomMaxMin()
        {
            // The English parameter set is always used. If the loader is null, the lifted
            // comparison with null is false and the lookup is skipped.
            ModelDataLoader ProDev = App.GetService<ModelDataLoader>();
            ApplicationSettingTypes.LangTypes lang = ApplicationSettingTypes.LangTypes.en_US;
            if ((int)lang < ProDev?._loaderManager.languageModelParameters.Count)
            {
                foreach (ModelParameter modelParameter in ProDev._loaderManager.languageModelParameters[
                             (int)lang].modelParameters)
                {
                    if (ProDev.GetProjectorNameForModel(modelParameter.ModelName)
                        == _projectorObj?.ProjectorInfo.ModelName)
                    {
                        // A screen format with a zero side is filled from the model's first listed
                        // aspect ratio.
                        if (_projectorObj?.ProjectorInfo.ScreenFormat.X == 0 ||
                            _projectorObj?.ProjectorInfo.ScreenFormat.Y == 0)
                        {
                            int x = 0;
                            int y = 0;
                            GetAspect(modelParameter.TecnicalParameter.AspectRatio[0].AspectRatioName, ref x, ref y);
                            _projectorObj.ProjectorInfo.ScreenFormat.X = x;
                            _projectorObj.ProjectorInfo.ScreenFormat.Y = y;
                        }

                        foreach (LensParameter lensParameter in modelParameter.LensParameters)
                        {
                            if (ProDev.GetLensNameForModel(lensParameter.LensName) 
                                == _projectorObj?.ProjectorInfo.LensName)
                            {
                                // Any exception while reading this lens, such as an unparsable
                                // throw ratio, is discarded. AdjustInfo keeps whatever was written
                                // before the failure.
                                try
                                {
                                    // Lens Zoom Max-Min
                                    if (_projectorObj.ProjectorAndLensTypeObject.LensType == LensTypeEnum.ED)
                                    { // ED lens no Zoom
                                        // With both bounds at 0, the clamp below forces the zoom
                                        // to 0.
                                        _projectorObj.AdjustInfo.LensZoomMax = 0;
                                        _projectorObj.AdjustInfo.LensZoomMin = 0;
                                    }
                                    else
                                    {
                                        if (lensParameter.AspectRatio[0].MaxThrowRatioValue == "NONE" &&
                                            lensParameter.AspectRatio[0].MinThrowRatioValue == "NONE")
                                        {
                                            _projectorObj.AdjustInfo.LensZoomMax = 0;
                                            _projectorObj.AdjustInfo.LensZoomMin = 0;
                                        }
                                        else if (lensParameter.AspectRatio[0].MaxThrowRatioValue != "NONE" &&
                                                 lensParameter.AspectRatio[0].MinThrowRatioValue == "NONE")
                                        {
                                            // When only one throw ratio is given, min and max both
                                            // take that value, so the zoom range collapses to a
                                            // single point.
                                            _projectorObj.AdjustInfo.LensZoomMax = 
                                                Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                            _projectorObj.AdjustInfo.LensZoomMin =
                                                Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                        }
                                        else if (lensParameter.AspectRatio[0].MaxThrowRatioValue == "NONE" &&
                                                 lensParameter.AspectRatio[0].MinThrowRatioValue != "NONE")
                                        {
                                            _projectorObj.AdjustInfo.LensZoomMax = 
                                                Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                            _projectorObj.AdjustInfo.LensZoomMin =
                                                Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                        }
                                        else
                                        {
                                            _projectorObj.AdjustInfo.LensZoomMin =
                                                Convert.ToDouble(lensParameter.AspectRatio[0].MinThrowRatioValue, CultureInfo.InvariantCulture);
                                            _projectorObj.AdjustInfo.LensZoomMax =
                                                Convert.ToDouble(lensParameter.AspectRatio[0].MaxThrowRatioValue, CultureInfo.InvariantCulture);
                                        }
                                    }

                                    // Lens Shift Max-Min
                                    ProDev.GetLensShiftRange(lensParameter, ref _projectorObj);
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }
            
            // Set Range and The Current Value of the Zoom
            LensZoomMax = _projectorObj.AdjustInfo.LensZoomMax;
            // The stored zoom is clamped into the range. For example, with min 1.5, max 2.0 and a
            // zoom of 2.4, the zoom becomes 2.0 in both AdjustInfo and the lens/type object.
            LensZoomMin = _projectorObj.AdjustInfo.LensZoomMin;
            if (_projectorObj.AdjustInfo.LensZoom > LensZoomMax)
            {
                _projectorObj.AdjustInfo.LensZoom = LensZoomMax;
                var temp = _projectorObj.ProjectorAndLensTypeObject;
                temp.Zoom = LensZoomMax;
                _projectorObj.ProjectorAndLensTypeObject = temp;
            }
            else if (_projectorObj.AdjustInfo.LensZoom < LensZoomMin)
            {
                _projectorObj.AdjustInfo.LensZoom = LensZoomMin;
                var temp = _projectorObj.ProjectorAndLensTypeObject;
                temp.Zoom = LensZoomMin;
                _projectorObj.ProjectorAndLensTypeObject = temp;
            }

            // Assigning the bound property only sends an update to the 3D view when the value
            // differs from what the page already held.
            LensZoom = _projectorObj.AdjustInfo.LensZoom;
            
            //Set Range and The Current Value of the Lens Shift Vertical
            VerShiftMax = _projectorObj.AdjustInfo.LensShiftVMax;
            VerShiftMin = _projectorObj.AdjustInfo.LensShiftVMin;
            if (_projectorObj.AdjustInfo.LensShiftV > VerShiftMax)
            {
                _projectorObj.AdjustInfo.LensShiftV = VerShiftMax;
            }
            else if (_projectorObj.AdjustInfo.LensShiftV < VerShiftMin)
            {
                _projectorObj.AdjustInfo.LensShiftV = VerShiftMin;
            }

            // Shift ranges come from GetLensShiftRange, or stay at their previous AdjustInfo
            // values if no lens matched or the lookup threw.
            VerShift = _projectorObj.AdjustInfo.LensShiftV;
            
            //Set Range and The Current Value of the Lens Shift Horizontal
            HorShiftMax = _projectorObj.AdjustInfo.LensShiftHMax;
            HorShiftMin = _projectorObj.AdjustInfo.LensShiftHMin;
            if (_projectorObj.AdjustInfo.LensShiftH > HorShiftMax)
            {
                _projectorObj.AdjustInfo.LensShiftH = HorShiftMax;
            }
            else if (_projectorObj.AdjustInfo.LensShiftH < HorShiftMin)
            {
                _projectorObj.AdjustInfo.LensShiftH = HorShiftMin;
            }
            HorShift = _projectorObj.AdjustInfo.LensShiftH;

            // Registers ChangeLensShiftState as the callback that receives this projector's
            // lens-shift validity.
            toolsMsg.UpdateProLensShiftStateWpf(ObjectId, v => ChangeLensShiftState(v));
        }

        /// <summary>
        /// True shows the localized valid text with a green check; false shows the invalid text
        /// with a red crossed-out image icon.
        /// </summary>
        private void ChangeLensShiftState(bool status)
        {
            if (status)
            {
                LensShiftStateMsg = LanguageUtils.GetLanguageText("S_PJ_Lens_Valid");
                IconColor = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#00CC7E"));
                HintMsgIcon = SymbolRegular.CheckboxChecked24;
            }
            else
            {
                LensShiftStateMsg = LanguageUtils.GetLanguageText("S_PJ_Lens_Invalid");
                IconColor = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF0000"));
                HintMsgIcon = SymbolRegular.ImageOff16;
            }
        }
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            // The icon records the last validity state, because the message text changes with the
            // language. The text is fetched again in the current language.
            if (HintMsgIcon == SymbolRegular.CheckboxChecked24)
            {
                LensShiftStateMsg = LanguageUtils.GetLanguageText("S_PJ_Lens_Valid");
            }
            else
            {
                LensShiftStateMsg = LanguageUtils.GetLanguageText("S_PJ_Lens_Invalid");
            }
        }

        public void Loaded()
        {
            SetLensShiftAndZoomMaxMin();
            // The payload is expected to be an object array of two items: the projector id and a
            // bool. Messages for other ids or of another length are ignored.
            // WeakReferenceMessenger rejects a second registration of the same recipient and
            // token, so each Loaded needs a matching Unloaded.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.LensShiftStateChange, (o, m) =>
            {
                var param = (object[])m;
                if (param.Length == 2 && param[0].ToString() == this.ObjectId)
                {
                    ChangeLensShiftState((bool)param[1]);
                }
            });
        }

        public void Unloaded()
        {
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.LensShiftStateChange);
        }

        public void LensShiftReset()
        {
            // A value that is already 0 would not raise a change, so it is first moved to -1 while
            // IsInit is set. The final assignment then always differs and sends an update.
            IsInit = true;
            if (HorShift == 0.0)
            {
                HorShift = -1.0;
            }
            if (VerShift == 0.0)
            {
                VerShift = -1.0;
            }
            IsInit = false;
            // The result is 0 when 0 lies inside the range, otherwise the nearer bound. For
            // example, with min 10 and max 60 the result is 10. Math.Clamp throws if min is
            // greater than max.
            HorShift = Math.Clamp(0, _projectorObj.AdjustInfo.LensShiftHMin, _projectorObj.AdjustInfo.LensShiftHMax);
            VerShift = Math.Clamp(0, _projectorObj.AdjustInfo.LensShiftVMin, _projectorObj.AdjustInfo.LensShiftVMax);
        }

        public void LensZoomReset()
        {
            IsInit = true;
            // Same technique as the shift reset: a zoom already at its minimum is moved to -1 so
            // that setting the minimum raises a change.
            if (LensZoom == LensZoomMin)
            {
                LensZoom = -1.0f;
            }
            IsInit = false;
            LensZoom = LensZoomMin;
        }

        /// <summary>
        /// Parses a ratio such as "16:9(wide)": the split on ':' gives "16" and "9(wide)", and the
        /// text before '(' gives 9, so x=16 and y=9. Strings without exactly one ':' leave x and y
        /// unchanged.
        /// </summary>
        private void GetAspect(string str, ref int x, ref int y)
        {
            var strs = str.Split(":");
            if (strs.Length == 2)
            {
                var yParts = strs[1].Split("(");
                x = Convert.ToInt32(strs[0]);
                y = Convert.ToInt32(yParts[0]);
            }
        }

        #region Button Command

        /// <summary>
        /// The toolkit generates InitLensShiftDataCommand from this method for the page's reset
        /// button.
        /// </summary>
        [RelayCommand]
        public void InitLensShiftData()
        {
            this.LensShiftReset();
        }

        /// <summary>
        /// Exposed as InitLensZoomDataCommand; it resets the zoom to the range minimum.
        /// </summary>
        [RelayCommand]
        public void InitLensZoomData()
        {
            this.LensZoomReset();
        }
        #endregion
    }
}
