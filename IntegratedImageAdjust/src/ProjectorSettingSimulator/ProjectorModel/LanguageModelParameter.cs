/*
 * Pairs one supported language with a list of model parameters and maps that language to its
 * culture name, either plain or title-cased.
 */
using ProjectorSettingSimulator.ProjectorModel.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using static ProjectorSettingSimulator.ProjectorModel.LanguageModelParameter;

namespace ProjectorSettingSimulator.ProjectorModel
{
    public class LanguageModelParameter
    {
        public LanguageCode languageCode;
        /// <summary>
        /// Starts as an empty list, so Add works right after construction. The field is public,
        /// though, and can be replaced.
        /// </summary>
        public List<ModelParameter> modelParameters = new List<ModelParameter>();

        //https://learn.microsoft.com/ja-jp/dotnet/fundamentals/runtime-libraries/system-globalization-cultureinfo
        private static readonly ReadOnlyDictionary<LanguageCode, string> LanguageDictionary = new (new Dictionary<LanguageCode, string>() {
            {LanguageCode.LanguageCode_en, "en"},
            {LanguageCode.LanguageCode_ja, "ja"}
        });
        public enum LanguageCode
        {
            LanguageCode_en,
            LanguageCode_ja

        }

        public LanguageModelParameter (LanguageCode languageCode)
        {
            this.languageCode = languageCode;
        }
        public string GetLanguageString()
        { 
            // A LanguageCode value missing from the dictionary, such as one cast from an integer,
            // makes the indexer throw KeyNotFoundException.
            return LanguageDictionary[this.languageCode];
        }
        public string GetLanguageStringTitleCase()
        { 
            // Title-cases with the current culture's rules, so "en" becomes "En" and "ja" becomes
            // "Ja".
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(LanguageDictionary[this.languageCode]);
        }
    }
}
