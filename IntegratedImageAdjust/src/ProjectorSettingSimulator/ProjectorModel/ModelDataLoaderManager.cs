/*
 * Picks a model-data parser based on the requested file type and a loose options array, then runs
 * it over the per-language parameter sets that this object keeps between calls. LoadModelData is
 * the entry point. It calls one of three factory methods, each of which checks how many options
 * there are and whether they are strings, and returns null on any mismatch. LoadModelData then
 * adds a LanguageModelParameter for each new language code and passes the whole accumulated list
 * to the parser. Awake separately fills a fixed table of lens rotation entries.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.Views.Pages;
using ProjectorSettingSimulator;
using ProjectorSettingSimulator.ProjectorModel.Json;
using ProjectorSettingSimulator.ProjectorModel.Json.LensData;
using ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData;
using ProjectorSettingSimulator.ProjectorModel.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ProjectorSettingSimulator.ProjectorModel
{
    /// <summary>
    /// Both lists are public fields filled in place, so callers read languageModelParameters after
    /// LoadModelData returns Success.
    /// </summary>
    public class ModelDataLoaderManager
    {
        #region ---------- 宣言 ----------
        //=====<enum>============================TK
        /// <summary>
        /// モデルデータファイル種別
        /// </summary>
        public enum ModelDataFileType
        {
            /// <summary>
            /// Makes LoadModelData use the calculator factory, whose options are a definition file,
            /// then zero or more data files, then an added-lens file, in that order.
            /// </summary>
            ModelDataFileType_CalculatorJavaScript,          //!< モデルデータ：ソースオブジェクトファイル
            /// <summary>
            /// Makes LoadModelData use the fisheye factory, which needs at least three leading
            /// string options.
            /// </summary>
            ModelDataFileType_FisheyeLensSimulatorJavaScript,    //!< モデルデータ：新規で使用禁止
            /// <summary>
            /// Makes LoadModelData use the JSON factory, which reads only options[0].
            /// </summary>
            ModelDataFileType_Json,        //!< モデルデータ：
        }

        /// <summary>
        /// 結果コード定義
        /// </summary>
        public enum ResultCode
        {
            ResultCode_Success,            //!< 成功
            ResultCode_Failed,             //!< 失敗
            /// <summary>
            /// LoadModelData returns this whenever a factory yields null, which also covers too few
            /// options or a non-string path, not only a failed construction.
            /// </summary>
            ResultCode_CreateFailed,       //!< メモリ確保/クラス(インスタンス)生成(new)に失敗
            ResultCode_InvalidArgument,    //!< 引数不正

        }
        #endregion


        #region ---------- property ----------
        /// <summary>
        /// Holds one entry per language code ever requested; LoadModelData only appends, so entries
        /// from earlier calls stay and are parsed again on every later load.
        /// </summary>
        public List<LanguageModelParameter> languageModelParameters = new List<LanguageModelParameter>();

        /// <summary>
        /// Filled only by Awake; each entry pairs a lens name with its list of labelled mounting
        /// positions.
        /// </summary>
        public List<LensRotate> lensRotates = new List<LensRotate>();
        #endregion



        #region ---------- UnityMethods ----------
        /// <summary>
        /// Builds the lens rotation table; every angle here is zero, so the entries differ only in
        /// their display labels. Three lenses share one four-item list instance, so changing an
        /// item through one lens changes it for the others too.
        /// </summary>
        void Awake()
        {
            #region ----- データ作成 -----
            //---------- レンズ回転情報 ----------
            List<LensRotateItem> items = new List<LensRotateItem>(); // レンズシフト(3枚玉)/(収差交換レンズ)/(4K_400mm級レンズ)
            items.Add(new LensRotateItem() { Disp = "", AngleX = 0, AngleY = 0, AngleZ = 0, });
            items.Add(new LensRotateItem() { Disp = "Bottom", AngleX = 0, AngleY = 0, AngleZ = 0 });
            items.Add(new LensRotateItem() { Disp = "Right", AngleX = 0, AngleY = 0, AngleZ = 0 });
            items.Add(new LensRotateItem() { Disp = "Top", AngleX = 0, AngleY = 0, AngleZ = 0 });

            List<LensRotateItem> items2 = new List<LensRotateItem>();  // 超短焦点レンズ
            items2.Add(new LensRotateItem() { Disp = "", AngleX = 0, AngleY = 0, AngleZ = 0 });
            items2.Add(new LensRotateItem() { Disp = "Mirror", AngleX = 0, AngleY = 0, AngleZ = 0 });

            // Appends rather than replaces, so each call of Awake adds four more entries and a
            // second call leaves duplicates.
            this.lensRotates.Add(new LensRotate() { LensName = "ET-D3LEU100", LensRotateItems = items });
            this.lensRotates.Add(new LensRotate() { LensName = "ET-D3LEW200", LensRotateItems = items });
            this.lensRotates.Add(new LensRotate() { LensName = "ET-D75LE90", LensRotateItems = items2 });
            this.lensRotates.Add(new LensRotate() { LensName = "ET-D3QW200", LensRotateItems = items });
            #endregion
        }

        void Start()
        {

        }

        void Update()
        {

        }
        #endregion


        #region ---------- Method(Public) ----------
        /// <summary>
        /// モデルデータ読み込み処理
        /// </summary>
        /// <param name="modelDataFileType">読み込みたいファイルの種類</param>
        /// <param name="languageCodes">生成したい言語情報</param>
        /// <param name="options">使用するファイルパス等のオプション
        ///                 ModelDataFileType_CalculatorJavaScriptの場合
        ///                   options[0]:モデルデータ定義ファイルパス
        ///                   options[1-(option.Length - 1)]:モデルデータファイルパス群
        ///                   options[option.Length - 1]:追加レンズデータファイルパス
        ///                 ModelDataFileType_FisheyeLensSimulatorJavaScriptの場合(新規で使用禁止)
        ///                   options[0]:プロジェクターテーブルファイルパス
        ///                   options[1]:レンズ構成ファイルパス
        ///                   options[2]:追加レンズデータファイルパス
        ///                 ModelDataFileType_Jsonの場合
        ///                   options[0]:モデルデータファイルパス
        /// </param>
        /// <returns>ResultCode.ResultCode_Success:成功</returns>
        /// <returns>ResultCode.ResultCode_Failed:失敗</returns>
        /// <returns>ResultCode.ResultCode_CreateFailed:モデルデータパーサーの作成に失敗</returns>
        /// <returns>ResultCode.ResultCode_InvalidArgument 引数不正</returns>
        public ResultCode LoadModelData(ModelDataFileType modelDataFileType,
                                        List<LanguageModelParameter.LanguageCode> languageCodes,
                                        params Object[] options)
        {
            #region ----- 変数定義 -----
            ModelDataParser modelDataParser = null;
            #endregion


            #region ----- errorCheck -----
            // A null language list is rejected before any parser is built; an empty list passes
            // and leads to re-parsing whatever languages earlier calls already added.
            if (languageCodes == null)
            {
                return ResultCode.ResultCode_InvalidArgument;
            }
            #endregion


            #region ----- 主処理 -----
            //---------- モデルデータ解析(パーサー)オブジェクトの作成 ----------
            switch (modelDataFileType)
            {
                case ModelDataFileType.ModelDataFileType_CalculatorJavaScript:
                    modelDataParser = this.CreateModelDataParser_CalculatorJavaScript(options);
                    break;

                case ModelDataFileType.ModelDataFileType_FisheyeLensSimulatorJavaScript:
                    modelDataParser = this.CreateModelDataParser_FisheyeLensSimulatorJavaScript(options);
                    break;

                case ModelDataFileType.ModelDataFileType_Json:
                    modelDataParser = this.CreateModelDataParser_Json(options);
                    break;

                // Any value outside the three defined members, such as one cast from an int, ends
                // here without touching languageModelParameters.
                default:
                    return ResultCode.ResultCode_InvalidArgument;
            }
            // A factory returns null for too few options or a non-string path, so the caller
            // cannot tell those cases apart from a failed construction.
            if (modelDataParser == null)
            {
                return ResultCode.ResultCode_CreateFailed;
            }

            //---------- モデルデータ解析 ----------
            foreach (var languageCode in languageCodes)
            {
                // Adds each language only once: with existing codes {A} and a request for {A, B},
                // only B is appended, and A keeps its earlier results until the parser overwrites
                // them.
                if (!this.languageModelParameters.Any(x => x.languageCode == languageCode))
                {
                    this.languageModelParameters.Add(new LanguageModelParameter(languageCode));
                }
            }

            // The whole list is parsed, not just the requested codes; for the calculator parser a
            // failure in one language stops its loop, and this method reports any failed code only
            // as Failed.
            if (modelDataParser.IsFailed(modelDataParser.Parse(languageModelParameters)))
            {
                return ResultCode.ResultCode_Failed;
            }
            #endregion

            return ResultCode.ResultCode_Success;
        }
        #endregion


        #region ---------- Method(Private) ----------
        /// <summary>
        /// 校正計算用JavaScriptのモデルデータ読み込み解析オブジェクトを作る
        /// </summary>
        /// <param name="options">
        ///   ModelDataFileType_CalculatorJavaScriptの場合
        ///     options[0]:モデルデータ定義ファイルパス
        ///     options[1-(option.Length - 1)]:モデルデータファイルパス群
        ///     options[option.Length - 1]:追加レンズデータファイルパス
        /// </param>
        /// <returns>>解析オブジェクト</returns>
        private ModelDataParser CreateModelDataParser_CalculatorJavaScript(params Object[] options)
        {
            #region ----- 変数定義 -----
            ModelDataParser modelDataParser = null;
            List<String> modelDataFilePaths = new List<String>();
            #endregion


            #region ----- errorCheck -----
            // A definition path and an added-lens path are the minimum; with exactly two options
            // the middle range is empty, so no data files are passed.
            if (options.Length < 2)
            {
                return null;
            }
            #endregion


            #region ----- 主処理 -----
            //---------- パラメータを取得 ----------
            for (int i = 1; i < options.Length - 1; i++)
            {
                // The loop covers indexes 1 to Length-2: for options {def, a, b, add} the data
                // paths are a and b. Non-string entries in that range are dropped without notice.
                if (options[i] as String != null)
                {
                    modelDataFilePaths.Add(options[i] as String);
                }
            }

            // The first and last options must both be strings; otherwise null is returned and
            // LoadModelData reports CreateFailed.
            if(options[0] as String != null)
            {
                if (options[options.Length - 1] as String != null)
                {
                    modelDataParser = new ModelDataCalculatorJavaScriptParser(options[0] as String, modelDataFilePaths, options[options.Length - 1] as String);
                }
            }

            #endregion

            return modelDataParser;
        }

        /// <summary>
        /// 魚眼レンズ用JavaScriptのモデルデータ読み込み解析オブジェクトを作る(新規で使用禁止)
        /// </summary>
        /// <param name="options">
        ///    ModelDataFileType_FisheyeLensSimulatorJavaScriptの場合(新規で使用禁止)
        ///       options[0]:プロジェクターテーブルファイルパス
        ///       options[1]:レンズ構成ファイルパス
        ///       options[2]:追加レンズデータファイルパス
        /// </param>
        /// <returns>解析オブジェクト</returns>
        private ModelDataParser CreateModelDataParser_FisheyeLensSimulatorJavaScript(params Object[] options)
        {
            #region ----- 変数定義 -----
            ModelDataParser modelDataParser = null;
            #endregion


            #region ----- errorCheck -----
            // Only the first three options are read; any extra ones are ignored.
            if (options.Length < 3)
            {
                return null;
            }
            #endregion

            #region ----- 主処理 -----
            //---------- パラメータを取得 ----------
            if (options[0] as String != null)
            {
                if (options[1] as String != null)
                {
                    if (options[2] as String != null)
                    {
                        //---------- モデルデータ解析(パーサー)オブジェクトの作成 ----------
                        modelDataParser = new ModelDataFisheyeLensSimulatorJavaScriptParser(options[0] as String, options[1] as String, options[2] as String);
                    }
                }
            }

            #endregion

            return modelDataParser;
        }

        /// <summary>
        /// Jsonのモデルデータ読み込み解析オブジェクトを作る
        /// </summary>
        /// <param name="options">
        ///  ModelDataFileType_Jsonの場合
        ///    options[0]:モデルデータファイルパス
        /// </param>
        /// <returns>解析オブジェクト</returns>
        private ModelDataParser CreateModelDataParser_Json(params Object[] options)
        {
            #region ----- 変数定義 -----
            ModelDataParser modelDataParser = null;
            #endregion


            #region ----- errorCheck -----
            // An empty options array yields null, which LoadModelData turns into CreateFailed.
            if (options.Length < 1)
            {
                return null;
            }
            #endregion

            #region ----- 主処理 -----
            //---------- パラメータを取得 ----------
            if (options[0] as String != null)
            {
                modelDataParser = new ModelDataJsonParser(options[0] as String);
            }

            #endregion

            return modelDataParser;
        }
        #endregion

    }
}
