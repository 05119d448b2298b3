/*
 * Parser variant that only stores a JSON file path; its Parse returns NotImplemented for any
 * input, which IsFailed treats as failure.
 */
using System;
using System.Collections.Generic;

namespace ProjectorSettingSimulator.ProjectorModel.Parser
{
    /// <summary>
    /// JSONファイル展開クラス
    /// </summary>
    public class ModelDataJsonParser : ModelDataParser
    {
        public String jsonFilePath { get; set; } = "";

        public ModelDataJsonParser(String jsonFilePath)
        {
            this.jsonFilePath = jsonFilePath;
        }

        // JSONファイル展開
        public override ResultCode Parse(List<LanguageModelParameter> languageModelParameters)
        {
            return ResultCode.ResultCode_NotImplemented;
        }
    }
}
