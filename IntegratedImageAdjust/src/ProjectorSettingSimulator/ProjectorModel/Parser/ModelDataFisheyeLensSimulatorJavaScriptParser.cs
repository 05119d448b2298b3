/*
 * Builds per-language projector model lists for the fisheye lens simulator from three JavaScript
 * data files, which it parses as plain text. For each language, Parse runs four steps in a fixed
 * order. The definition file fills the inherited _modelDatas with model-name/target pairs, the
 * lens file yields lens details, and the model file yields projector entries filtered and renamed
 * through _modelDatas. Combine then merges these into the language's modelParameters. Because
 * _modelDatas is shared state, the definition file must be read before the model file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Newtonsoft.Json;

using ProjectorSettingSimulator.ProjectorModel.Json;
using ProjectorSettingSimulator.ProjectorModel.Json.LensData;
using ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData;

namespace ProjectorSettingSimulator.ProjectorModel.Parser
{
    /// <summary>
    /// FEレンズシミュレータ用JavaScriptデータファイル展開クラス
    /// </summary>
    public class ModelDataFisheyeLensSimulatorJavaScriptParser : ModelDataParser
    {
        protected static String RESOURCE_MODEL_AND_LENS_DATA_DEF = "DevDataTemp/ModelAndLensDataDef_fisheye";
        protected static String RESOURCE_LENS_DATA = "DevDataTemp/LensData_fisheye";
        protected static String RESOURCE_MODEL_DATA = "DevDataTemp/ModelData_fisheye";
        

        /// <summary>
        /// An empty or missing path makes the matching read step find no file, rather than throw.
        /// </summary>
        public String modelAndLensDataDefFilePath { get; set; } = "";
        public String lensDataFilePath { get; set; } = "";
        public String modelDataFilePath { get; set; } = "";

        public ModelDataFisheyeLensSimulatorJavaScriptParser(String modelAndLensDataDefFilePath, String lensDataFilePath, String modelDataFilePath)
        {
            this.modelAndLensDataDefFilePath = modelAndLensDataDefFilePath;
            this.lensDataFilePath = lensDataFilePath;
            this.modelDataFilePath = modelDataFilePath;
        }

        // JavaScriptファイル展開
        public override ResultCode Parse(List<LanguageModelParameter> languageModelParameters)
        {
            var resultCode = ResultCode.ResultCode_Success;

            // 引数チェック
            if (languageModelParameters == null)
            {
                return ResultCode.ResultCode_InvalidArgument;
            }

            foreach (var languageModelParamerer in languageModelParameters)
            {
                // ModelAndLensDataDef読み込み
                resultCode = ParseModelAndLensDataDefFile(languageModelParamerer.GetLanguageStringTitleCase());
                if (this.IsFailed(resultCode))
                {
                    return resultCode;
                }

                // LensData読み込み
                var lensParameters = new List<LensParameter>();
                resultCode = ParseLensDataFile(lensParameters);
                if (this.IsFailed(resultCode))
                {
                    return resultCode;
                }

                // ModelData読み込み
                var readModelParameters = new List<ModelParameter>();
                resultCode = ParseModelDataFile(readModelParameters);
                if (this.IsFailed(resultCode))
                {
                    return resultCode;
                }

                // 読み込んだLensDataとModelDataを指定されたパラメータクラスに格納
                resultCode = Combine(lensParameters, readModelParameters, languageModelParamerer.modelParameters);
                if (this.IsFailed(resultCode))
                {
                    return resultCode;
                }
            }

            return resultCode;
        }

        // ModelAndLensDataDefファイル読み込み
        private ResultCode ParseModelAndLensDataDefFile(String languageString)
        {
            String readString;

            var modelDataTblNameString = "_ModelDataClass";
            var lensDataTblNameString = "_LensDataClass";
            // Cleared on each call so that one language's pairs do not carry over into the next.
            _modelDatas.Clear();

            // ファイル存在チェック
            if (FileExsits(modelAndLensDataDefFilePath))
            {
                // ファイルから読み込み
                readString = ModelUtility.GetReadFileAllString(modelAndLensDataDefFilePath);

                if (!String.IsNullOrEmpty(readString))
                {
                    String modelTblName = null;

                    // An exception in the first table skips the second; pairs already added stay
                    // in _modelDatas.
                    try
                    {
                        // ModelDataのModelDataClass解析
                        modelTblName = modelDataTblNameString + languageString;
                        // The model table name gets the language suffix, so each language reads
                        // its own table; the lens table below has no suffix and is shared.
                        AnalyzeModelDataTbl(readString, modelTblName);

                        // ModelDataのLensDataClass解析
                        modelTblName = lensDataTblNameString;
                        // Its pairs join the same list, so the model-file lookups also match
                        // entries from this table.
                        AnalyzeModelDataTbl(readString, modelTblName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return ResultCode.ResultCode_Success;
        }

        // ModelData解析
        private void AnalyzeModelDataTbl(String targetString, String modelTblName)
        {
            // ModelDataテーブル分取得
            var modelDataTbl = GetModelDataTbl(targetString, modelTblName);

            // ModelData生成
            foreach (var modelData in modelDataTbl)
            {
                // Each entry reads "name":"target", and quotes are stripped afterwards, so "A":"B"
                // gives ModelName A and Target B. Text after a second colon is ignored. An entry
                // with no colon, such as the empty one after a trailing comma, throws.
                var models = modelData.Split(new String[] { ":" }, StringSplitOptions.None);
                var cModel = new ModelData();
                cModel.ModelName = models[0].Replace("\"", "");
                cModel.Target = models[1].Replace("\"", "");

                _modelDatas.Add(cModel);
            }
        }

        // ModelDataテーブル分取得
        private String[] GetModelDataTbl(String targetString, String modelTblName)
        {
            // Takes the text after the first occurrence of the table name, up to the next '}'. It
            // strips line breaks, braces, spaces, ';' and '=' (spaces inside names too), then
            // splits on commas: = { "A":"B", "C":"D" }; gives "A":"B" and "C":"D". When the name
            // is absent, strArray[1] throws.
            var strArray = targetString.Split(new String[] { modelTblName }, StringSplitOptions.None);
            var strArray2 = strArray[1].Split(new String[] { "}" }, StringSplitOptions.None);
            strArray2 = strArray2[0].Replace("\r", "").Replace("\n", "").Replace("{", "").Replace(" ", "").Replace(";", "").Replace("=", "").Split(new String[] { "," }, StringSplitOptions.None);

            return strArray2;
        }

        // LensDataファイル読み込み
        private ResultCode ParseLensDataFile(List<LensParameter> lensParameters)
        {
            // Appends to the given list; a missing file or any parse failure leaves it empty and
            // yields ReadFailed, which Parse treats as fatal.
            String readString;

            // 引数チェック
            if (lensParameters == null)
            {
                return ResultCode.ResultCode_InvalidArgument;
            }

            // ファイル存在チェック
            if (FileExsits(lensDataFilePath))
            {
                // ファイルから読み込み
                readString = ModelUtility.GetReadFileAllString(lensDataFilePath);

                // LensData解析
                lensParameters.AddRange(this.AnalyzeLensDataParameter(readString));
            }

            var lensParameterCount = lensParameters.Count;
            if (0 == lensParameterCount)
            {
                return ResultCode.ResultCode_ReadFailed;
            }

            return ResultCode.ResultCode_Success;
        }

        // LensData解析
        private List<LensParameter> AnalyzeLensDataParameter(String readString)
        {
            var readLensParameters = new List<LensParameter>();


            // "}}()," separates one lens block from the next, so the last chunk still ends in
            // "}}();", which is removed below.
            var lensDataTbl = readString.Split(new String[] { "}}()," }, StringSplitOptions.None);

            foreach (var lensData in lensDataTbl)
            {
                try
                {
                    var readLensParameter = new LensParameter();

                    var lensParameterText = lensData.Split(new String[] { "(){" }, StringSplitOptions.None);
                    // The lens body is the third part, after the second "(){". A chunk with fewer
                    // markers, such as trailing text after the last lens, throws, and the whole
                    // list is discarded.
                    if (2 >= lensParameterText.Length)
                    {
                        throw new Exception();
                    }

                    // 文字を置換
                    var replaceText = lensParameterText[2];
                    replaceText = replaceText.Replace("}}();", "");
                    replaceText = replaceText.Replace("\r", "");
                    replaceText = replaceText.Replace("\n", "");
                    // Statements become members, so this.F = 1.2; turns into F : 1.2, and wrapping
                    // in braces gives object-literal text for Json.NET. For this to hold, values
                    // must not contain '=' or ';'.
                    replaceText = replaceText.Replace(";", ",");
                    replaceText = replaceText.Replace("this.", "");
                    replaceText = replaceText.Replace("=", ":");
                    var parameterText = "{" + replaceText + "}";

                    // JsonConvertパース
                    readLensParameter = JsonConvert.DeserializeObject<LensParameter>(parameterText);
                    if (readLensParameter != null)
                    {
                        readLensParameters.Add(readLensParameter);
                    }
                }
                catch (Exception)
                {
                    // One bad lens discards every lens read so far and stops, so the caller sees
                    // an empty list.
                    readLensParameters.Clear();
                    break;
                }
            }
            return readLensParameters;
        }

        // ModelDataファイル読み込み
        private ResultCode ParseModelDataFile(List<ModelParameter> modelParameters)
        {
            // Keeps only entries whose ParamName matches a Target in _modelDatas, ignoring case,
            // and renames each to that pair's ModelName. Two pairs with the same target yield two
            // ModelParameters that share one TecnicalParameter and one lens array, so Combine's
            // later changes show in both.
            String readString;

            // 引数チェック
            if (modelParameters == null)
            {
                return ResultCode.ResultCode_InvalidArgument;
            }

            var readModelParameters = new List<ProjectorParameter>();

            // ファイル存在チェック
            if (FileExsits(modelDataFilePath))
            {
                // ファイルから読み込み
                readString = ModelUtility.GetReadFileAllString(modelDataFilePath);

                // ModelData解析
                readModelParameters = AnalyzeProjectorParameter(readString);
            }

            var readModelParameterCount = readModelParameters.Count;
            // An empty result, from a missing file or any parse failure, is ReadFailed before
            // matching starts.
            if (readModelParameterCount <= 0)
            {
                return ResultCode.ResultCode_ReadFailed;
            }

            // 読み込んだ情報を指定されたモデル名、パネル名で抽出する
            foreach (var modelData in _modelDatas)
            {
                var index = readModelParameters.FindIndex(n => String.Compare(n.ParamName, modelData.Target, true) == 0);
                if (-1 != index)
                {
                    // シミュレータ用にモデルパラメータ作成
                    var resultModelParameter = new ModelParameter();
                    resultModelParameter.ModelName = modelData.ModelName;
                    resultModelParameter.TecnicalParameter = readModelParameters[index].TecnicalParameter;
                    resultModelParameter.LensParameters = readModelParameters[index].LensParameter;
                    modelParameters.Add(resultModelParameter);
                }
            }

            return ResultCode.ResultCode_Success;
        }

        // ModelData解析
        private List<ProjectorParameter> AnalyzeProjectorParameter(String readString)
        {
            var readProjectorParameters = new List<ProjectorParameter>();

            var projectorParameterTbl = readString.Split(new String[] { "}}()," }, StringSplitOptions.None);
            foreach (var projectorParameter in projectorParameterTbl)
            {
                try
                {
                    var readProjectorParameter = new ProjectorParameter();

                    // "ProjectorTecnicalData"で分割する
                    var jsonInfos = projectorParameter.Split(new String[] { "ProjectorTecnicalData" }, StringSplitOptions.None);

                    // 1つ目が機種名
                    var splitName = jsonInfos[0].Split('=');
                    // The name is the second space-separated word before the first '=', or the
                    // whole text if there is no space, with line breaks removed; "var ABC " gives
                    // ABC.
                    var paramInfo = splitName[0].Split(' ');
                    if (1 < paramInfo.Length)
                    {
                        readProjectorParameter.ParamName = paramInfo[1].Replace("\r", "").Replace("\n", "");
                    }
                    else
                    {
                        readProjectorParameter.ParamName = paramInfo[0].Replace("\r", "").Replace("\n", "");
                    }

                    // 2つ目が機種パラメータ情報
                    var splitParameter = jsonInfos[1].Split(';');

                    // After the marker, the first ';' part holds the technical object after its
                    // first '=', and the second part holds the lens array, cut at "}}()". Neither
                    // JSON text may contain '=' or ';'. A chunk without the marker throws at
                    // jsonInfos[1].
                    readProjectorParameter.TecnicalParameter = JsonConvert.DeserializeObject<TecnicalParameter>(splitParameter[0].Split('=')[1]);
                    readProjectorParameter.LensParameter = JsonConvert.DeserializeObject<LensParameter[]>(splitParameter[1].Split('=')[1].Split(new String[] { "}}()" }, StringSplitOptions.None)[0]);

                    readProjectorParameters.Add(readProjectorParameter);
                }
                catch (Exception)
                {
                    // Any failure discards every entry and stops, and the caller then returns
                    // ReadFailed.
                    readProjectorParameters.Clear();
                    break;
                }
            }

            return readProjectorParameters;
        }

        // モデルデータを結合して指定されたパラメータークラスに格納
        private ResultCode Combine(List<LensParameter> lensParameters, List<ModelParameter> readModelParameters, List<ModelParameter> modelParameters)
        {
            // 引数チェック
            if (lensParameters == null || readModelParameters == null || modelParameters == null)
            {
                return ResultCode.ResultCode_InvalidArgument;
            }
            // An empty lens or model list is reported as InvalidArgument, not ReadFailed.
            if (!lensParameters.Any() || !readModelParameters.Any())
            {
                return ResultCode.ResultCode_InvalidArgument;
            }

            // Lenses listed for each model take F, f, D, size, weight and distance range from the
            // lens file, matched by exact LensName, and are marked Fisheye. Names absent from the
            // lens file stay as they were read.
            foreach (var readModelParameter in readModelParameters)
            {
                foreach (var readModelLensParameter in readModelParameter.LensParameters)
                {
                    // Find returns the first match, so a later duplicate name in the lens file
                    // never contributes.
                    var lensParamater = lensParameters.Find(x => x.LensName == readModelLensParameter.LensName);
                    if (null == lensParamater)
                    {
                        continue;
                    }

                    // レンズ情報をはめ込む
                    readModelLensParameter.F = lensParamater.F;
                    readModelLensParameter.f = lensParamater.f;
                    readModelLensParameter.D = lensParamater.D;
                    readModelLensParameter.Dimensions = lensParamater.Dimensions;
                    readModelLensParameter.Weight = lensParamater.Weight;
                    readModelLensParameter.MinProjectionDistance = lensParamater.MinProjectionDistance;
                    readModelLensParameter.MaxProjectionDistance = lensParamater.MaxProjectionDistance;

                    readModelLensParameter.LensType = "Fisheye";
                }

                // パネル名が被っている場合、合わせたほうが良さそう
                var findModel = modelParameters.Find(x => x.ModelName == readModelParameter.ModelName);
                if (null != findModel)
                {
                    // 機種情報をはめ込む
                    findModel.TecnicalParameter.PanelSize = readModelParameter.TecnicalParameter.PanelSize;
                    findModel.TecnicalParameter.Lumen = readModelParameter.TecnicalParameter.Lumen;
                    findModel.TecnicalParameter.LumenCenter = readModelParameter.TecnicalParameter.LumenCenter;
                    findModel.TecnicalParameter.NativeAspectRatio = readModelParameter.TecnicalParameter.NativeAspectRatio;

                    var maxLensParameterList = findModel.LensParameters.ToList();
                    maxLensParameterList.AddRange(readModelParameter.LensParameters);
                    findModel.LensParameters = maxLensParameterList.ToArray();
                }
                else
                {
                    // Added by reference, so a later model of the same name in this pass merges
                    // into this object.
                    modelParameters.Add(readModelParameter);
                }
            }
            
            return ResultCode.ResultCode_Success;
        }

        // ファイル存在チェック
        private Boolean FileExsits(String filePath)
        {
            // False for a null or empty path or a missing file; callers then read nothing and fail
            // on the empty count.
            if (String.IsNullOrEmpty(filePath))
            {
                return false;
            }
            if (!File.Exists(filePath))
            {
                return false;
            }

            return true;
        }
    }
}
