/*
 * Switches the WPF application's display language and looks up localized strings. SetLanguage
 * first removes any merged dictionary loaded from the Strings pack path for a mapped culture, then
 * merges the dictionary for the chosen culture and sets the culture on the calling thread.
 * GetLanguageText resolves keys through Application.TryFindResource, so it returns text from
 * whichever language dictionary is merged at the time. GetOSLanguageType maps the OS UI culture
 * back to the enum, and CurrentCulture keeps the culture most recently set.
 */
using GarvoLio.Enumeration;
using System.Globalization;
using System.Windows;
using System.Collections.Generic;
using System;
using System.Linq;

namespace LorviZa.Utilities
{
    /// <summary>
    /// 言語テキストUtilityクラス
    /// </summary>
    public static class LanguageUtils
    {
        /// <summary>
        /// 言語タイプとカルチャ情報のマップ
        /// </summary>
        public static readonly Dictionary<ApplicationSettingTypes.LangTypes, string> langTypesMap = new()
        {
            {ApplicationSettingTypes.LangTypes.ja_JP, "ja-JP"},
            {ApplicationSettingTypes.LangTypes.en_US, "en-US"},
        };
        /// <summary>
        /// 言語リソースファイルパス
        /// </summary>
        private const string XML_URI_PATH = "pack://application:,,,/Strings/";
        /// <summary>
        /// 直近のカルチャ情報
        /// </summary>
        public static CultureInfo? CurrentCulture = null;
        /// <summary>
        /// 既存リソースを解除
        /// </summary>
        private static void RemoveLanguageResource()
        {
            System.Collections.ObjectModel.Collection<ResourceDictionary> dicts = Application.Current.Resources.MergedDictionaries;
            string cultureStr = "";
            foreach (KeyValuePair<ApplicationSettingTypes.LangTypes, string> kv in langTypesMap)
            {
                cultureStr = kv.Value;
                string deleteResource = XML_URI_PATH + cultureStr + ".xaml";

                ResourceDictionary? deleteDict = dicts.FirstOrDefault(x => x.Source.Equals(deleteResource));
                if (deleteDict != null)
                {
                    // リソースを削除
                    dicts.Remove(deleteDict);
                }
            }
        }

        /// <summary>
        /// 設定言語を変更する
        /// </summary>
        /// <param name="langType"></param>
        public static void SetLanguage(ApplicationSettingTypes.LangTypes langType)
        {
            // Removing first keeps the previous language's dictionary from staying merged, where
            // its keys could still answer lookups.
            RemoveLanguageResource();
            System.Collections.ObjectModel.Collection<ResourceDictionary> dicts = Application.Current.Resources.MergedDictionaries;

            string cultureStr;
            // An enum value without a map entry falls back to en-US.
            if (langTypesMap.ContainsKey(langType))
            {
                cultureStr = langTypesMap[langType];
            }
            else
            {
                cultureStr = langTypesMap[ApplicationSettingTypes.LangTypes.en_US];
            }

            // CurrentCulture is built before the resource fallback below, so it keeps the mapped
            // culture even if en-US strings are loaded.
            CurrentCulture = new CultureInfo(cultureStr);

            // Only these two cultures have string files, so any other culture would load the en-US
            // strings.
            if (cultureStr != "en-US" && cultureStr != "ja-JP")
            {
                cultureStr = "en-US";
            }

            // Sets the culture of the calling thread, which affects number and date formatting
            // there.
            CultureInfo.CurrentCulture = CurrentCulture;

            // リソースを更新する
            ResourceDictionary? dict = new() { Source = new Uri(XML_URI_PATH + cultureStr + ".xaml") };
            if (dict != null)
            {
                dicts.Add(dict);
            }
        }

        /// <summary>
        /// OSの言語を取得
        /// </summary>
        /// <returns>OSの言語</returns>
        public static ApplicationSettingTypes.LangTypes GetOSLanguageType()
        {
            ApplicationSettingTypes.LangTypes result = ApplicationSettingTypes.LangTypes.en_US;
            // The comparison is exact, so a UI culture such as "en-GB" or plain "ja" matches
            // nothing and yields en_US.
            string osLang = CultureInfo.CurrentUICulture.ToString();
            foreach (KeyValuePair<ApplicationSettingTypes.LangTypes, string> item in langTypesMap)
            {
                if (item.Value == osLang)
                {
                    result = item.Key;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 指定したキーに対応する、言語リソース値を返します。
        /// </summary>
        /// <param name="stringKey">言語の文字列キー</param>
        /// <returns>指定した言語リソースから取得した、言語リソース値の文字列。
        /// 指定したキーと一致する言語リソースがない場合は、空文字列を返します。</returns>
        public static string GetLanguageText(string stringKey)
        {
            var result = "";

            // Lookup errors are swallowed, so callers get an empty string rather than an
            // exception.
            try
            {
                // 指定したリソースキーをもとに、Applicationリソースを探し、
                // TryFindResourceで見つかった場合は値を再格納する
                object? resource = Application.Current.TryFindResource(stringKey);

                // A resource under the key that is not a string, such as a brush or style, also
                // yields an empty string.
                if (resource is not null && resource is string)
                {
                    result = (string)resource;
                }
            }
            catch (Exception)
            {
                // NOP
            }

            return result;
        }
    }
}
