/*
 * Picks the interface language and merges its string dictionary into the application resources.
 * The saved choice (ValueBase.Language) wins; otherwise the system UI language is matched by its
 * two-letter code against the culture codes on UserLanguageEnum, and Chinese is the default. Only
 * zh-CN and en-US have dictionaries, so any other language shows English.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using FormatFactory.Utility;

namespace FormatFactory.Lang
{
    public static class LanguageHelper
    {
        /// <summary>
        /// Culture codes that have a Lang/{code}.xaml dictionary.
        /// </summary>
        private static readonly string[] DictionaryCodes = { "zh-CN", "en-US" };

        /// <summary>
        /// 加载多语言
        /// </summary>
        public static void LoadLanguage()
        {
            var code = ValueBase.Language;
            if (string.IsNullOrEmpty(code))
            {
                // en-GB matches en-US and zh-TW matches zh-CN; no match gives Chinese.
                var twoLetter = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                code = typeof(UserLanguageEnum).GetFields()
                    .Select(f => f.GetCustomAttributes(typeof(UserLanguageAttribute), false).FirstOrDefault() as UserLanguageAttribute)
                    .FirstOrDefault(a => a != null && a.CultureCode.StartsWith(twoLetter + "-"))?.CultureCode ?? "zh-CN";
            }
            if (!DictionaryCodes.Contains(code))
            {
                code = "en-US";
            }
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/FullFormatConverter;component/Lang/" + code + ".xaml", UriKind.Absolute)
            });
        }
    }
}
