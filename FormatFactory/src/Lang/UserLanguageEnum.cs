namespace FormatFactory.Lang
{
    /// <summary>
    /// 语言类型
    /// 每个enum字段都通过UserLanguageAttribute属性赋值
    /// </summary>
    public enum UserLanguageEnum
    {
        /// <summary>
        /// 中文
        /// </summary>
        [UserLanguage("简体中文","zh-CN")]
        Chinese = 0,
        /// <summary>
        /// 英语
        /// </summary>
        [UserLanguage("English", "en-US")]
        English = 1,
        /// <summary>
        /// 日语
        /// </summary>
        [UserLanguage("日本語", "ja-JP")]
        Japanese = 2,
        /// <summary>
        /// 韩语
        /// </summary>
        [UserLanguage("한국어", "ko-KR")]
        Korean = 3,
        /// <summary>
        /// 俄语
        /// </summary>
        [UserLanguage("Русский", "ru-RU")]
        Russian = 4,
        /// <summary>
        /// 法语
        /// </summary>
        [UserLanguage("Français", "fr-FR")]
        French = 5,
        /// <summary>
        /// 德语
        /// </summary>
        [UserLanguage("Deutsche", "de-DE")]
        German = 6,
        /// <summary>
        /// 泰语
        /// </summary>
        [UserLanguage("ไทย", "th-TH")]
        Thai = 7,
        /// <summary>
        /// 越南语
        /// </summary>
        [UserLanguage("Tiếng Việt", "vi-VN")]
        Vietnamese = 8,
        /// <summary>
        /// 西班牙语
        /// </summary>
        [UserLanguage("Español", "es-ES")]
        Spanish = 9,
        /// <summary>
        /// 葡萄牙语
        /// </summary>
        [UserLanguage("Português", "pt-PT")]
        Portuguese=10,
    }   
}
