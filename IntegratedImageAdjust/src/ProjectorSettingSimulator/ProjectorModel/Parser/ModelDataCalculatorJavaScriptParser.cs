/*
 * Builds per-language projector model data from three sources. The first is a definition script
 * holding one table per language that maps model names to target keys. The second is a set of data
 * scripts holding each projector's technical and lens data as embedded JSON. The third is an XML
 * file of extra lenses. For each language, Parse runs ParseModelDataDefFile to fill the inherited
 * _modelDatas list, then ParseModelDataFiles to join that list with the projector entries in
 * _projectParameterList into the language's modelParameters, then ParseAddLensDataFile to append
 * extra lenses to matching models. The order matters because each step reads what the previous
 * step left.
 */
using System;
using System.Collections.Generic;
using ProjectorSettingSimulator;
using ProjectorSettingSimulator.ProjectorModel.Json;
using ProjectorSettingSimulator.ProjectorModel;
using ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData;
using ProjectorSettingSimulator.ProjectorModel.Json.LensData;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;
using System.Xml;

namespace ProjectorSettingSimulator.ProjectorModel.Parser
{
    public class ModelDataCalculatorJavaScriptParser : ModelDataParser
    {
        #region ---------- Property ----------
        /// <summary>
        /// Path of the script holding the per-language model tables; an empty or missing path
        /// leaves no model entries and so no models.
        /// </summary>
        public String modelDataDefFilePath { get; set; } = "";
        /// <summary>
        /// Read in list order; a path that yields no projectors is skipped and only causes a
        /// failure when every path yields none.
        /// </summary>
        public List<String> modelDataFilePaths { get; set; } = new List<string>();
        public String addLensDataFilePath { get; set; } = "";
        #endregion

        #region ---------- 内部変数 ----------
        /// <summary>
        /// Projector entries gathered from all data files for the current language; cleared at the
        /// start of each ParseModelDataFiles call.
        /// </summary>
        List<ProjectorParameter> _projectParameterList = new List<ProjectorParameter>();
        #endregion

        #region ---------- Method(Public) ----------
        /// <summary>
        /// Only stores the paths; no file is read until Parse runs.
        /// </summary>
        public ModelDataCalculatorJavaScriptParser(String modelDataDefFilePath, List<String> modelDataFilePaths, String addLensDataFilePath)
        {
            this.modelDataDefFilePath = modelDataDefFilePath;
            // Keeps the caller's list instance, so later changes to that list change which files
            // Parse reads.
            this.modelDataFilePaths = modelDataFilePaths;
            this.addLensDataFilePath = addLensDataFilePath;
        }


        /// <summary>
        /// モデルデータ解析
        /// </summary>
        /// <param name="languageModelParameters">言語パラメータ</param>
        /// <returns>ResultCode.ResultCode_Success:成功</returns>
        /// <returns>ResultCode.ResultCode_ReadFailed:データ読み込みに失敗</returns>
        /// <returns>ResultCode.ResultCode_Failed:失敗</returns>
        /// <returns>ResultCode.ResultCode_InvalidArgument 引数不正</returns>
        public override ResultCode Parse(List<LanguageModelParameter> languageModelParameters)
        {
            #region ----- 変数定義 -----
            ResultCode resultCode = ResultCode.ResultCode_Failed;
            #endregion

            #region ----- errorCheck -----

            #endregion

            #region ----- 主処理 -----
            //---------- モデルデータ定義ファイル解析 ----------
            if (languageModelParameters == null)
            {
                // A null list is rejected before any file is read; an empty list reads nothing and
                // returns Success.
                return ResultCode.ResultCode_InvalidArgument;
            }

            // The data files are re-read for every language, because ParseModelDataFiles clears
            // and rebuilds _projectParameterList each time.
            foreach (var languageModelParameter in languageModelParameters)
            {
                // The language string is appended to the table name: a title-case value X makes
                // the lookup key _modelDataTblX in the definition script.
                resultCode = ParseModelDataDefFile(languageModelParameter.GetLanguageStringTitleCase());
                if (IsFailed(resultCode))
                {
                    // Returning here leaves the languages after the failed one unparsed, while
                    // earlier ones keep their results.
                    return resultCode;
                }

                //---------- モデルデータ定義ファイルの解析結果から、対応するモデルデータファイルを解析 ----------
                resultCode = ParseModelDataFiles(languageModelParameter.modelParameters);
                if (IsFailed(resultCode))
                {
                    return resultCode;
                }

                //---------- 追加レンズ情報ファイルから追加レンズ情報を更新 ----------
                ParseAddLensDataFile(languageModelParameter.modelParameters);
            }
            #endregion

            // The added-lens step's result is ignored, so a missing or malformed added-lens file
            // still ends in Success.
            return ResultCode.ResultCode_Success;
        }
        #endregion


        #region ---------- Method(Private) ----------
        /// <summary>
        /// モデルデータ定義ファイルを解析し、解析結果はパース中保持
        /// </summary>
        /// <returns>ResultCode.ResultCode_Success:成功</returns>
        private ResultCode ParseModelDataDefFile(String languageString)
        {
            #region ----- 主処理 -----
            //---------- 前回の情報をクリア ----------
            this._modelDatas.Clear();

            //---------- モデルデータ定義ファイルを開く ----------
            if (!String.IsNullOrEmpty(this.modelDataDefFilePath) && File.Exists(this.modelDataDefFilePath))
            {
                // A missing file, an empty path or an empty read leaves _modelDatas empty and
                // still returns Success; ParseModelDataFiles then produces no models for this
                // language.
                String readString = ModelUtility.GetReadFileAllString(this.modelDataDefFilePath);
                if (!String.IsNullOrEmpty(readString))
                {
                    // A missing table or a malformed entry throws inside AnalyzeModelDataTbl and
                    // is swallowed here; entries added before the throw stay in _modelDatas.
                    try
                    {
                        //---------- モデルデータ定義ファイルを解析 ----------
                        this.AnalyzeModelDataTbl(readString, "_modelDataTbl" + languageString);
                    }
                    catch
                    {

                    }
                }
            }
            #endregion

            return ResultCode.ResultCode_Success;
        }

        /// <summary>
        /// モデルデータファイルを解析し、解析結果はパース中保持
        /// </summary>
        /// <returns>ResultCode.ResultCode_Success:成功</returns>
        /// <returns>ResultCode.ResultCode_ReadFailed:データ読み込みに失敗</returns>
        private ResultCode ParseModelDataFiles(List<ModelParameter> modelParameters)
        {
            #region ----- 変数定義 -----
            #endregion

            // Runs after ParseModelDataDefFile, so _modelDatas already holds this language's
            // name-to-target pairs.
            if (modelParameters == null)
            {
                return ResultCode.ResultCode_InvalidArgument;
            }
            #region ----- 主処理 -----
            //---------- 前回の情報をクリア ----------
            this._projectParameterList.Clear();
            // The caller's list is emptied in place, so a language's earlier models are replaced,
            // not merged.
            modelParameters.Clear();

            //---------- モデルデータファイル群の解析 ----------
            foreach (var modelDataFilePath in this.modelDataFilePaths)
            {
                List<ProjectorParameter> tmpProjectorParameters = new List<ProjectorParameter>();

                // An empty path is skipped. An unreadable file gives "", whose single chunk has no
                // projectorTecnicalData marker, so AnalyzeProjectorParameter returns an empty list
                // for it.
                if (!String.IsNullOrEmpty(modelDataFilePath))
                {
                    //---------- モデルデータファイルを開く ----------
                    String readString = ModelUtility.GetReadFileAllString(modelDataFilePath);

                    //---------- モデルデータファイルを解析 ----------
                    tmpProjectorParameters = this.AnalyzeProjectorParameter(readString);
                }

                if (tmpProjectorParameters.Count > 0)
                {
                    this._projectParameterList.AddRange(tmpProjectorParameters);
                }
            }
            #endregion

            // ReadFailed is returned only when every data file produced nothing; one good file is
            // enough to continue.
            if (this._projectParameterList.Count == 0)
            {
                return ResultCode.ResultCode_ReadFailed;
            }
            

            //---------- 解析結果を格納 ----------
            foreach (var modelData in this._modelDatas)
            {
                // Target keys match ParamName case-insensitively and the first match wins;
                // definition entries without a match are dropped without notice.
                int index = this._projectParameterList.FindIndex(n => String.Compare(n.ParamName, modelData.Target, true) == 0);
                if (index != -1)
                {
                    ModelParameter modelParameter = new ModelParameter();

                    modelParameter.ModelName = modelData.ModelName;
                    // Several model names may point at the same target. They then share one
                    // TecnicalParameter object and one LensParameters array until
                    // ParseAddLensDataFile gives one of them a new array.
                    modelParameter.TecnicalParameter = this._projectParameterList[index].TecnicalParameter;
                    modelParameter.LensParameters = this._projectParameterList[index].LensParameter;

                    modelParameters.Add(modelParameter);
                }
            }

            return ResultCode.ResultCode_Success;
        }

        /// <summary>
        /// モデルデータファイルを解析＆追加
        /// </summary>
        /// <returns>ResultCode.ResultCode_Success:成功</returns>
        /// <returns>ResultCode.ResultCode_ReadFailed:データ読み込みに失敗</returns>
        private ResultCode ParseAddLensDataFile(List<ModelParameter> modelParameters)
        {
            #region ----- 主処理 -----
            //---------- 追加ファイルを調べる ----------
            if (!File.Exists(this.addLensDataFilePath))
            {
                // A missing added-lens file does not stop Parse, which ignores this result.
                return ResultCode.ResultCode_ReadFailed;
            }

            //---------- 追加ファイルを開く ----------
            String readString;
            try
            {
                // GetReadFileAllString catches its own exceptions, so a read failure shows up as
                // an empty string that LoadXml then rejects, giving Failed.
                readString = ModelUtility.GetReadFileAllString(this.addLensDataFilePath);
            }
            catch (Exception ex)
            {
                return ResultCode.ResultCode_ReadFailed;
            }

            //---------- 追加ファイルを解析 ----------
            try
            {
               // Escapes literal <br> tags so they load as character data inside their element
               // rather than as child elements.
               readString = readString.Replace(@"<br>", @"&lt;br&gt;"); //マニュアルバージョンで追加

                XmlDocument xmlDocument = new XmlDocument();
                // Malformed XML throws here and is caught by the outer catch, returning Failed
                // before any lens is added.
                xmlDocument.LoadXml(readString);

                XmlNode root = xmlDocument.DocumentElement;
                try
                {
                    // Each throw in this pattern is caught at once and only logged; the separate
                    // null check that follows is what actually skips the work.
                    if (root == null)
                    {
                        throw new System.InvalidOperationException("ModelDataCalculatorJavaScriptParser.cs ParseAddLensDataFile root is null");
                    }
                }
                catch (System.InvalidOperationException e)
                {
                    LorviZa.Utilities.LogUtils.Error(e);
                }

                if (root != null)
                {
                    // Each LensData element describes one lens together with the projectors it may
                    // be added to.
                    XmlNodeList lensDataList = root.SelectNodes("AddLensList/LensData");
                    try
                    {
                        if (lensDataList == null)
                        {
                            throw new System.InvalidOperationException("ModelDataCalculatorJavaScriptParser.cs ParseAddLensDataFile lensDataList is null");
                        }
                    }
                    catch (System.InvalidOperationException e)
                    {
                        LorviZa.Utilities.LogUtils.Error(e);
                    }

                    if (lensDataList != null)
                    {
                        foreach (XmlNode lensData in lensDataList)
                        {
                            //---------- (LensData)LensParameter ----------
                            try
                            {
                                XmlNode lensParameter = lensData.SelectSingleNode("LensParameter");
                                try
                                {
                                    if (lensParameter == null)
                                    {
                                        throw new System.InvalidOperationException("ModelDataCalculatorJavaScriptParser.cs ParseAddLensDataFile lensParameter is null");
                                    }
                                }
                                catch (System.InvalidOperationException e)
                                {
                                    LorviZa.Utilities.LogUtils.Error(e);
                                }

                                if (lensParameter != null)
                                {
                                    //---------- JSONを介して要素を作成 ----------
                                    XmlNodeList targetProjectorList = lensData.SelectNodes("TargetProjectorList/TargetProjector");
                                    // Each list is converted node by node through GetJsonArr so
                                    // the result is always an array, even with a single child
                                    // element, which a conversion of the whole LensParameter node
                                    // with Json.NET would turn into a plain object.
                                    XmlNodeList aspectRatioXml = lensParameter.SelectNodes("AspectRatioList/AspectRatio");
                                    if (aspectRatioXml == null)
                                    {
                                        continue;
                                    }
                                    Json.LensData.AspectRatio[]? aspectRatios = GetJsonArr<Json.LensData.AspectRatio>(aspectRatioXml, Newtonsoft.Json.Formatting.None, true);
                                    if (aspectRatios == null)
                                    {
                                        continue;
                                    }
                                    XmlNodeList lensShiftVpXml = lensParameter.SelectNodes("LensShiftVpList/LensShiftVp");
                                    if (lensShiftVpXml == null)
                                    {
                                        continue;
                                    }
                                    Json.LensData.LensShiftVp[]? lensShiftVps = GetJsonArr<Json.LensData.LensShiftVp>(lensShiftVpXml, Newtonsoft.Json.Formatting.None, true);
                                    if (lensShiftVps == null)
                                    {
                                        continue;
                                    }
                                    XmlNodeList pjBodyXml = lensParameter.SelectNodes("PjBodyList/PjBody");
                                    if (pjBodyXml == null)
                                    {
                                        continue;
                                    }
                                    Json.LensData.PjBody[]? pjBodys = GetJsonArr<Json.LensData.PjBody>(pjBodyXml, Newtonsoft.Json.Formatting.None, true);
                                    if (pjBodys == null)
                                    {
                                        continue;
                                    }

                                    //---------- 追加レンズ情報の追加 ----------
                                    List<String> findProjectorNames = new List<String>();
                                    try
                                    {
                                        if (targetProjectorList == null)
                                        {
                                            throw new System.InvalidOperationException("ModelDataCalculatorJavaScriptParser.cs ParseAddLensDataFile targetProjectorList is null");
                                        }
                                    }
                                    catch (System.InvalidOperationException e)
                                    {
                                        LorviZa.Utilities.LogUtils.Error(e);
                                    }

                                    if (targetProjectorList != null)
                                    {
                                        foreach (XmlNode targetProjectorElement in targetProjectorList)
                                        {   
                                            // A fresh LensParameter is built from the XML for
                                            // every target, so each model gets its own object; the
                                            // three arrays assigned next are still shared by all
                                            // of them.
                                            LensParameter? lensParameterObj = JsonConvert.DeserializeObject<LensParameter>(JsonConvert.SerializeXmlNode(lensParameter, Newtonsoft.Json.Formatting.None, true));
                                            if (lensParameterObj != null)
                                            {
                                                lensParameterObj.AspectRatio = aspectRatios;
                                                lensParameterObj.LensShiftVp = lensShiftVps;
                                                lensParameterObj.PjBody = pjBodys;

                                                // The target supplies the projector name that is
                                                // matched against ModelName and the ModelPath copied
                                                // onto the lens.
                                                TargetProjector? target = JsonConvert.DeserializeObject<TargetProjector>(JsonConvert.SerializeXmlNode(targetProjectorElement, Newtonsoft.Json.Formatting.None, true));
                                                try
                                                {
                                                    if (target == null)
                                                    {
                                                        throw new System.InvalidOperationException("ModelDataCalculatorJavaScriptParser.cs ParseAddLensDataFile target is null");
                                                    }
                                                }
                                                catch (System.InvalidOperationException e)
                                                {
                                                    LorviZa.Utilities.LogUtils.Error(e);
                                                }

                                                if (target != null)
                                                {
                                                    //---------- 格納するプロジェクタ名を探す ----------
                                                    int findIndex = findProjectorNames.FindIndex(n => String.Compare(n, target.Name, true) == 0);
                                                    // findProjectorNames is recreated for each LensData,
                                                    // so a projector named twice in the same LensData
                                                    // (compared case-insensitively) receives the lens
                                                    // once, while a second LensData can still add
                                                    // another lens to it.
                                                    if (findIndex == -1)
                                                    {
                                                        findIndex = modelParameters.FindIndex(n => String.Compare(n.ModelName, target.Name, true) == 0);
                                                        if (findIndex != -1)
                                                        {
                                                            // The lens is added only when its aspect-ratio count
                                                            // equals the model's: a model with 3 ratios accepts
                                                            // a lens listing 3 and skips one listing 2.
                                                            if (modelParameters[findIndex].TecnicalParameter.AspectRatio.Length == lensParameterObj.AspectRatio.Length)
                                                            {
                                                                lensParameterObj.ModelPath = target.ModelPath;

                                                                // The array is copied into a new list and then
                                                                // reassigned, so models that shared the original
                                                                // array from ParseModelDataFiles keep their old lens
                                                                // set.
                                                                List<LensParameter> lensParameters = new List<LensParameter>(modelParameters[findIndex].LensParameters);
                                                                lensParameters.Add(lensParameterObj);

                                                                modelParameters[findIndex].LensParameters = lensParameters.ToArray();

                                                                // Only successful additions are recorded, so a name
                                                                // that failed the size check is tried again if it
                                                                // reappears in the same LensData.
                                                                findProjectorNames.Add(target.Name);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }


                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only exceptions from loading or selecting the root reach here; an error inside
                // one LensData is swallowed by its own catch, and the loop moves on to the next
                // one.
                return ResultCode.ResultCode_Failed;
            }
            #endregion

            return ResultCode.ResultCode_Success;
        }

        /// <summary>
        /// モデルデータリストを抽出
        /// モデルデータリスト抽出サンプル
        ///         var _modelDataTbl =
        ///　        {
        ///　　            ModelName   : "ET-D3LEU100", 
        ///　　            Target            : "ET-D55LE200",
        ///　　            // <省略>
        ///　        }
        /// </summary> 
        /// <param name="targetString">取得対象文字列</param>
        /// <param name="modelTblName">取得するテーブル名</param>
        /// <returns>モデルデータリスト</returns>
        private String[] GetModelDataTbl(String targetString, String modelTblName)
        {
            // Takes the text after the first occurrence of the table name up to the next '}',
            // strips line breaks, '{', spaces, ';' and '=', then splits on commas. Example: ' = {
            // "A" : "B", "C" : "D" };' becomes '"A":"B"' and '"C":"D"'. If the name is absent,
            // index [1] throws; spaces inside names are removed as well.
            return targetString.Split(new String[] { modelTblName }, StringSplitOptions.None)[1].Split(new String[] { "}" }, StringSplitOptions.None)[0].Replace("\r", "").Replace("\n", "").Replace("{", "").Replace(" ", "").Replace(";", "").Replace("=", "").Split(new String[] { "," }, StringSplitOptions.None);
        }

        /// <summary>
        /// モデルデータリストを解析
        /// </summary>
        /// <param name="targetString">解析対象文字列</param>
        /// <param name="modelTblName">解析するテーブル名</param>
        private void AnalyzeModelDataTbl(String targetString, String modelTblName)
        {
            #region ----- 変数定義 -----
            String[] modelDataTbls;
            #endregion

            #region ----- 主処理 -----
            //---------- パラメータを取得 ----------
            modelDataTbls = this.GetModelDataTbl(targetString, modelTblName);

            //---------- モデルパラメータを解析 -----
            foreach (var modelDataTbl in modelDataTbls)
            {
                // Each item is expected as "name":"target" and quotes are stripped. An item
                // without ':', such as the empty one after a trailing comma, makes modelData[1]
                // throw and ends the loop, keeping the earlier items.
                String[] modelData = modelDataTbl.Split(new String[] { ":" }, StringSplitOptions.None);
                ModelData tmpModelData = new ModelData();

                //---------- 格納 ----------
                tmpModelData.ModelName = modelData[0].Replace("\"", "");
                tmpModelData.Target = modelData[1].Replace("\"", "");

                this._modelDatas.Add(tmpModelData);
            }
            #endregion
        }

        /// <summary>
        /// モデルデータファイルの内容をModelParameter型に解析して返します
        /// </summary>
        /// <param name="readString">モデルデータファイルの内容</param>
        /// <returns>解析結果</returns>
        private List<ProjectorParameter> AnalyzeProjectorParameter(String readString)
        {
            #region ----- 変数定義 -----
            // The result is all or nothing: one chunk that fails to parse empties it.
            List<ProjectorParameter> projectorParameters = new List<ProjectorParameter>();

            #endregion


            #region ----- errorCheck -----
            #endregion


            #region ----- 主処理 -----
            //---------- モデルデータファイルをプロジェクター毎に分割 ----------
            String[] calculatorData = readString.Split(new string[] { "}}()," }, StringSplitOptions.None);

            //---------- プロジェクター毎の情報を解析 ----------
            foreach (var projectorString in calculatorData)
            {
                // Each chunk from the '}}(),' split must hold a name before its first '=', then
                // the text projectorTecnicalData, then two ';'-separated parts carrying the
                // technical JSON and the lens JSON array after their first '='. A chunk missing
                // these, including trailing text after the last projector, throws and clears the
                // list.
                try
                {
                    ProjectorParameter projectorParameter = new ProjectorParameter();

                    //---------- プロジェクター名を解析 ----------
                    String[] projectorStringParams = projectorString.Split(new string[] { "projectorTecnicalData" }, StringSplitOptions.None);

                    //--------- Projectorの名前にスペースが入っている事があるので取り除く
                    String[] projectorName = projectorStringParams[0].Split(new char[] { '=' })[0].Split(new char[] { ' ' });

                    // Example: "var PJ1 " splits on spaces into {"var", "PJ1", ""}, so token [1],
                    // PJ1, is taken; a bare "PJ1" gives one token, which is used as it is.
                    if (projectorName.Length > 1)
                    {
                        projectorParameter.ParamName = projectorName[1].Replace("\r", "").Replace("\n", "");
                    }
                    else
                    {
                        projectorParameter.ParamName = projectorName[0].Replace("\r", "").Replace("\n", "");
                    }
 
                    // Only the text between the first and second '=' of each part is deserialized,
                    // so the embedded JSON must contain no '=' and no ';'; the lens array is
                    // further cut at '}}()'.
                    String[] techCalData = projectorStringParams[1].Split(new string[] { ";" }, StringSplitOptions.None);


                    //---------- パラメータを取得＆変換 ----------
                    projectorParameter.TecnicalParameter = JsonConvert.DeserializeObject<TecnicalParameter>(techCalData[0].Split(new string[] { "=" }, StringSplitOptions.None)[1]);
                    projectorParameter.LensParameter = JsonConvert.DeserializeObject< LensParameter[]>(techCalData[1].Split(new string[] { "=" }, StringSplitOptions.None)[1].Split( new string[] { "}}()"}, StringSplitOptions.None )[0]);
                    
                    //---------- 格納 ----------
                    projectorParameters.Add(projectorParameter);
                }
                catch(Exception ex)
                {
                    //---------- 解析失敗 ----------
                    projectorParameters.Clear();
                    // Stops reading further chunks once the list is cleared, so this file
                    // contributes no projectors at all.
                    break;
                }
            }
            #endregion

            return projectorParameters;
        }


        /// <summary>
        /// XmlNodeListを配列のJSON文字列に変換する
        /// </summary>
        /// <typeparam name="T">変換する型</typeparam>
        /// <param name="xmlNodeList">変換対象を格納するXmlNodeList</param>
        /// <param name="formatting">変換するJSONのフォーマット</param>
        /// <param name="omitRootObject">変換JSONonがArray形式の時、trueにすると外側の{}を除く</param>
        private T[] GetJsonArr<T>(XmlNodeList xmlNodeList, Newtonsoft.Json.Formatting formatting = Newtonsoft.Json.Formatting.None, bool omitRootObject = true)
        {
            List<T> list = new List<T>();

            foreach (XmlNode xmlNode in xmlNodeList)
            {
                // Each node is converted on its own with its root element name omitted, then
                // deserialized as T; null results are dropped, so the array may be shorter than
                // the node list but is never null.
                T? item = JsonConvert.DeserializeObject<T>(JsonConvert.SerializeXmlNode(xmlNode, formatting, omitRootObject));
                if (item != null)
                {
                    list.Add(item);
                }
            }

            return list.ToArray();
        }
        #endregion
    }
}
