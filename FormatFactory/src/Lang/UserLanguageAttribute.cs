/*
 * Names one interface language on a UserLanguageEnum field: the text shown to the user and the
 * culture code that LanguageHelper matches and loads.
 */
using System;

namespace FormatFactory.Lang
{
    /// <summary>
    /// 语言名称及区域代码
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UserLanguageAttribute : Attribute
    {
        public UserLanguageAttribute(string displayName, string cultureCode)
        {
            DisplayName = displayName;
            CultureCode = cultureCode;
        }

        /// <summary>
        /// 显示名称，如 "简体中文"
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// 区域代码，如 "zh-CN"
        /// </summary>
        public string CultureCode { get; }
    }
}
