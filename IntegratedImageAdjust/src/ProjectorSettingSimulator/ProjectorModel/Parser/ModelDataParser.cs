/*
 * Abstract base for model-data parsers: Parse fills each language entry's model list and reports a
 * ResultCode, which IsSuccess and IsFailed classify.
 */
using System;
using System.Collections.Generic;

namespace ProjectorSettingSimulator.ProjectorModel.Parser
{
    /// <summary>
    /// シミュレータで使用するモデルデータ展開のデータ展開クラスインターフェース
    /// </summary>
    public abstract class ModelDataParser
    {
        /// <summary>
        /// Model-name/target pairs that a derived parser fills in one step of Parse and reads in a
        /// later one.
        /// </summary>
        protected List<ModelData> _modelDatas = new List<ModelData>();

        // モデルデータ展開の結果コード
        public enum ResultCode
        {
            ResultCode_Success = 0,         // 成功
            ResultCode_Failed,
            ResultCode_InvalidArgument,     // 引数無効
            ResultCode_ReadFailed,          // 読み込み失敗
            ResultCode_NotImplemented       // 未実装
        }

        // モデルデータ展開
        public abstract ResultCode Parse(List<LanguageModelParameter> languageModelParameters);

        /// <summary>
        /// 成功を返す
        /// </summary>
        /// <param name="resultCode"></param>
        /// <returns></returns>
        public Boolean IsSuccess(ResultCode resultCode)
        {
            return ResultCode.ResultCode_Success == resultCode;
        }

        /// <summary>
        /// 失敗を返す
        /// </summary>
        /// <param name="resultCode"></param>
        /// <returns></returns>
        public Boolean IsFailed(ResultCode resultCode)
        {
            // Every code except Success counts as failure, so NotImplemented, ReadFailed and
            // InvalidArgument all stop a caller that checks IsFailed.
            return ResultCode.ResultCode_Success != resultCode;
        }
    }
}
