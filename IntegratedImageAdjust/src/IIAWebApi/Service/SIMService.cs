/*
 * Builds the simulator's projector catalogue. GetAllProjector asks the injected helper for records
 * at the projector URI, deserializes the returned text into ProjectorDataModel objects and copies
 * each one into a ModelParameter. SetTecnicalParameter fills the technical block, and
 * SetLensParameters appends one converted LensParameter per lens to a list that becomes the
 * model's lens array. Any exception during the fetch or the conversion discards all progress and
 * yields an empty list, as does a non-Ok state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IIAWebApi.Constant;
using IIAWebApi.DataModel;
using IIAWebApi.Interface;
using IIAWebApi.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProjectorSettingSimulator.ProjectorModel.Json;
using LensData = ProjectorSettingSimulator.ProjectorModel.Json.LensData;

namespace IIAWebApi.Service
{
    /// <summary>
    /// SIM画面で使用したいサービスを定義
    /// </summary>
    public class SIMService : ISIMService
    {
        /// <summary>
        /// Supplies both the data request and the JSON deserialization used by GetAllProjector.
        /// </summary>
        private readonly IHelper _helper;

        public SIMService(IHelper helper)
        {
            _helper = helper;
        }

        public async Task<List<ModelParameter>> GetAllProjector()
        {
            var result = new List<ModelParameter>();
            try
            {
                var url = UriConstant.ProjectorUri;
                // The second argument is passed as null, and only the returned State and Data text
                // are used.
                ResultModel response = await _helper.SelectToDB(url, null);
                // A non-Ok state is not reported; the caller receives the same empty list as when
                // there are no projectors.
                if (response.State == CustomizedStatusCode.Ok)
                {
                    List<ProjectorDataModel> list =
                        _helper.JsonConvertDeserializeObject<List<ProjectorDataModel>>(response.Data);
                    // If deserialization yields null, the foreach throws and the catch below turns
                    // that into an empty result.
                    foreach (var obj in list)
                    {
                        ModelParameter cur = new ModelParameter();
                        // Projectors keep the order of the deserialized list, and each model is
                        // named by its short name.
                        cur.ModelName = obj.ProjectorShortName;
                        SetTecnicalParameter(cur, obj);
                        List<ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter> lensParameters = new List<ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter>();
                        // A null lensData throws here and, through the catch, discards every
                        // projector already converted.
                        foreach (LensDataModel lens in obj.lensData)
                        {
                            SetLensParameters(lensParameters,lens);
                        }
                        // Lenses keep their source order, and an empty lens list gives an empty
                        // array rather than null.
                        cur.LensParameters = lensParameters.ToArray();
                        result.Add(cur);
                    }
                }
            }
            catch
            {
                // Replaces any partly filled list, so the method never returns a partial
                // catalogue.
                result = new List<ModelParameter>();
            }

            return  result;
        }

        /// <summary>
        /// Appends rather than returns, so the caller gathers every lens of one projector into a
        /// single list. Fields are copied one to one, with the shift offset and several nested
        /// values converted to float.
        /// </summary>
        private void SetLensParameters(List<ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter> lensParameters,LensDataModel lens)
        {
                ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter lensParameter = new ProjectorSettingSimulator.ProjectorModel.Json.LensData.LensParameter();
                lensParameter.LensName = lens.lensName;
                lensParameter.ThrowRatio = lens.throwRatio;
                // fSmall maps to f_ and fBig maps to F_; the two targets differ only in case.
                lensParameter.f_ = lens.fSmall;
                lensParameter.F_ = lens.fBig;
                lensParameter.Diameter = lens.diameter;
                lensParameter.Weight = lens.weight;
                lensParameter.LightAxisRatio = lens.lightAxisRatio;
                lensParameter.Polygon = lens.polygon;
                lensParameter.ShiftDirection = lens.shiftDirection;
                lensParameter.VS1 = lens.vs1;
                lensParameter.VS2 = lens.vs2;
                lensParameter.HS1 = lens.hs1;
                lensParameter.HS2 = lens.hs2;
                lensParameter.LensType = lens.lensType;
                lensParameter.ByZoom = lens.byZoom;
                lensParameter.ProductImage = lens.productImage;
                lensParameter.ProjectionDistanceImage = lens.projectionDistanceImage;
                lensParameter.ShiftRangeImage = lens.shiftRangeImage;
                lensParameter.MaxAngleVp = lens.maxAngleVp;
                lensParameter.MaxAngleVn = lens.maxAngleVn;
                lensParameter.MaxAngleHp = lens.maxAngleHp;
                lensParameter.MaxAngleHn = lens.maxAngleHn;
                lensParameter.MinR2byL2 = lens.minR2byL2;
                lensParameter.MinR3byL3 = lens.minR3byL3;
                lensParameter.A0 = lens.a0;
                lensParameter.A3 = lens.a3;
                lensParameter.L0 = lens.l0;
                lensParameter.L5 = lens.l5;
                lensParameter.L6 = lens.l6;
                // Convert.ToSingle throws on a value it cannot convert, which empties the whole
                // result through the caller's catch.
                lensParameter.LensShiftOffsetV = Convert.ToSingle(lens.lensShiftOffsetV);
                List<ProjectorSettingSimulator.ProjectorModel.Json.LensData.PjBody> list = new List<LensData.PjBody>();
                // PjBody, LensShiftVp and AspectRatio must each be non-null, or the loop throws
                // and the caller's catch empties the result.
                foreach (var pjbody in lens.PjBody)
                {
                    list.Add(new LensData.PjBody { x = pjbody.x, y = pjbody.y, z = pjbody.z });
                }
                lensParameter.PjBody = list.ToArray<LensData.PjBody>();
                // 转换LensShiftVp数组
                List<LensData.LensShiftVp>  listContent = new List<LensData.LensShiftVp>();
                foreach (var shiftvp in lens.LensShiftVp)
                {
                    // x and y are converted to float, while the PjBody coordinates above are
                    // copied without conversion.
                    listContent.Add(new LensData.LensShiftVp { x =Convert.ToSingle(shiftvp.x),y = Convert.ToSingle(shiftvp.y) });
                }
                lensParameter.LensShiftVp = listContent.ToArray();
                // 转换AspectRatio数组
                List<LensData.AspectRatio> aspectRatioList = new List<LensData.AspectRatio>();
                foreach (var aspect in lens.AspectRatio)
                {
                    // The screen sizes and the first two calculate values of each band are
                    // converted to float. The third calculate values, the throw-ratio bounds, the
                    // limit and the parameters are copied unchanged.
                    aspectRatioList.Add(new LensData.AspectRatio()
                    {
                        MinThrowRatioValue = aspect.minThrowRatioValue,
                        MaxThrowRatioValue = aspect.maxThrowRatioValue,
                        FixMinScreenSize = Convert.ToSingle(aspect.fixMinScreenSize),
                        FixMaxScreenSize = Convert.ToSingle(aspect.fixMaxScreenSize),
                        FixCaluclateValue1 = Convert.ToSingle(aspect.fixCalculateValue1),
                        FixCaluclateValue2 = Convert.ToSingle(aspect.fixCalculateValue2),
                        FixCaluclateValue3 = aspect.fixCalculateValue3,
                        MinMinScreenSize = Convert.ToSingle(aspect.minMinScreenSize),
                        MinMaxScreenSize =Convert.ToSingle(aspect.minMaxScreenSize),
                        MinCaluclateValue1 = Convert.ToSingle(aspect.minCalculateValue1),
                        MinCaluclateValue2 = Convert.ToSingle(aspect.minCalculateValue2),
                        MinCaluclateValue3 = aspect.minCalculateValue3,
                        MaxMinScreenSize = Convert.ToSingle(aspect.maxMinScreenSize),
                        MaxMaxScreenSize = Convert.ToSingle(aspect.maxMaxScreenSize),
                        MaxCaluclateValue1 = Convert.ToSingle(aspect.maxCalculateValue1),
                        MaxCaluclateValue2 = Convert.ToSingle(aspect.maxCalculateValue2),
                        MaxCaluclateValue3 = aspect.maxCalculateValue3,
                        MaxLimitValue = aspect.maxLimitValue,
                        Parameter1 = aspect.parameter1,
                        Parameter2 = aspect.parameter2,
                        Parameter3 = aspect.parameter3,
                        Parameter4 = aspect.parameter4,
                        Parameter5 = aspect.parameter5,
                    });
                }
                lensParameter.AspectRatio = aspectRatioList.ToArray();
                // The lens is added only after all its arrays are built, so an exception leaves no
                // half-filled entry in the list.
                lensParameters.Add(lensParameter);
        }

        private void SetTecnicalParameter(ModelParameter cur, ProjectorDataModel obj)
        {
            // A new TecnicalParameter is created for every model, so no technical data is shared
            // between projectors.
            cur.TecnicalParameter = new ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData.TecnicalParameter();
            List<ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData.AspectRatio> aspectRatios =new List<ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData.AspectRatio>();
            // Each aspect ratio keeps only its name and brightness. A null AspectRatio list throws
            // and empties the result.
            foreach (AspectRatioDataModel aspectRatioObj in obj.AspectRatio)
            {
                aspectRatios.Add(new ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData.AspectRatio { AspectRatioName = aspectRatioObj.aspectRatioName, Brightness = aspectRatioObj.brightness });
            }
            cur.TecnicalParameter.AspectRatio = aspectRatios.ToArray();
            // The remaining technical fields are copied straight across with no conversion.
            cur.TecnicalParameter.Based = obj.Based;
            cur.TecnicalParameter.Dimensions = obj.Dimensions;
            cur.TecnicalParameter.LensProtrudes = obj.LensProtrudes;
            cur.TecnicalParameter.Panel = obj.Panel;
            cur.TecnicalParameter.Resolution1 = obj.Resolution1;
            cur.TecnicalParameter.Resolution2 = obj.Resolution2;
            cur.TecnicalParameter.Brightness = obj.Brightness;
            cur.TecnicalParameter.BrightnessText = obj.BrightnessText;
            cur.TecnicalParameter.ContrastRatio = obj.ContrastRatio;
            cur.TecnicalParameter.OpticalAxisShift = obj.OpticalAxisShift;
            cur.TecnicalParameter.LightThrowRatioW = obj.LightThrowRatioW;
            cur.TecnicalParameter.LightThrowRatioH = obj.LightThrowRatioH;
            cur.TecnicalParameter.ProductImage = obj.ProductImage;
            cur.TecnicalParameter.Portrait = obj.Portrait;
            cur.TecnicalParameter.Angle = obj.Angle;
            cur.TecnicalParameter.Curved = obj.Curved;
        }
    }
}
