/*
 * Holds per-language text tables keyed by language name and answers lookups from the single table
 * currently chosen. Init fills built-in Chinese and English tables, then picks the language saved
 * under the "Language" preference, or the system language name if none is saved. LoadData swaps in
 * a whole new set of tables. Setting currentLanguage or loading data reselects the active table,
 * with English as the fallback. Lookups return the key itself when no text is found, and
 * GetProcessedText resolves "@key@" strings and caches the results.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Language
/// </summary>
public class Language
{
    /// <summary>
    /// Maps Unity SystemLanguage names to short translation codes; "ChineseSimplified" and
    /// "Chinese" both map to "zh-CN".
    /// </summary>
    private static readonly Dictionary<string, string> _langShotNames = new Dictionary<string, string>
    {
        { "Afrikaans", "af" },
        { "Arabic", "ar" },
        { "Bulgarian", "bg" },
        { "Basque", "eu" },
        { "Catalan", "ca" },
        { "Czech", "cs" },
        { "Danish", "da" },
        { "German", "de" },
        { "Greek", "el" },
        { "English", "en" },
        { "Spanish", "es" },
        { "Estonian", "et" },
        { "Finnish", "fi" },
        { "French", "fr" },
        { "Hebrew", "he" },
        { "Hungarian", "hu" },
        { "Indonesian", "id" },
        { "Italian", "it" },
        { "Japanese", "ja" },
        { "Korean", "ko" },
        { "Lithuanian", "lt" },
        { "Latvian", "lv" },
        { "Norwegian", "nb" },
        { "Dutch", "nl" },
        { "Polish", "pl" },
        { "Portuguese", "pt" },
        { "Romanian", "ro" },
        { "Russian", "ru" },
        { "Slovak", "sk" },
        { "Slovenian", "sl" },
        { "Swedish", "sv" },
        { "Thai", "th" },
        { "Turkish", "tr" },
        { "Ukrainian", "uk" },
        { "Vietnamese", "vi" },
        { "ChineseSimplified", "zh-CN" },
        { "ChineseTraditional", "zh-Hant" },
        { "Chinese", "zh-CN" },
    };

    public static string GetSystemLanguageTranslationCode()
    {
        string code;
        // For example, SystemLanguage.Japanese gives "ja", and a name missing from the table, such
        // as Unknown, gives "en".
        if (_langShotNames.TryGetValue(Application.systemLanguage.ToString(), out code))
        {
            return code;
        }
        return "en";
    }

    /// <summary>
    /// The outer key is a language name such as "English"; the inner key is a text key.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> _languageKeyMap = new Dictionary<string, Dictionary<string, string>>();
    
    /// <summary>
    /// Caches GetProcessedText results keyed by the input string. Only Init clears it, so after a
    /// language switch, strings cached earlier still return their earlier results.
    /// </summary>
    private static readonly Dictionary<string, string> _needProcessKeyCacheDic = new Dictionary<string, string>();

    /// <summary>
    /// language data
    /// </summary>
    private static Dictionary<string, string> _languageDic = null;

    /// <summary>
    /// Check string is pattern @XXXX@
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool IsKeyPattern(string str)
    {
        // Needs at least two characters: "@@" matches and "@" does not. Callers must pass a
        // non-null string; GetProcessedText checks for null before calling this.
        return Regex.IsMatch(str, "^@.*@$");
    }

    public static bool IsLanguageString(string str)
    {
        if (str == null) return false;
        // True for strings starting with "langStr_"; null gives false.
        return Regex.IsMatch(str, "^langStr_");
    }
    /// <summary>
    /// Get processed string, if it needs process, otherwise return original string
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string GetProcessedText(string str, bool withoutCheck = false)
    {
        string processedStr = null;
        // Null or empty input skips all processing and returns null, not the input.
        if (!string.IsNullOrEmpty(str) && !_needProcessKeyCacheDic.TryGetValue(str, out processedStr))
        {
            // The cache key is the input alone, so the withoutCheck value of the first call for a
            // string decides what later calls get. With withoutCheck, the first and last
            // characters are dropped without checking that they are '@'; for example, "@title@"
            // looks up "title".
            if (withoutCheck || IsKeyPattern(str))
            {
                // Remove '@'
                processedStr = GetContent(str.Substring(1, str.Length - 2));
            }
            else
            {
                processedStr = str;
            }

            // Add cannot hit a duplicate here, since TryGetValue just missed.
            _needProcessKeyCacheDic.Add(str, processedStr);
        }

        return processedStr;
    }

    public static string GetContent(string key)
    {
        if (key == null) return null;

        string content = null;
        // Returns the key itself when no table is selected yet or the key is absent, so an
        // untranslated key shows as its own name.
        if (_languageDic != null && _languageDic.TryGetValue(key, out content))
        {
            return content;
        }
        return key;
    }

    /// <summary>
    /// Unlike GetContent, this tells a missing key apart from one whose text equals its key. It
    /// returns false before any table is selected.
    /// </summary>
    public static bool HasContent(string key)
    {
        if (key == null) return false;

        if (_languageDic != null && _languageDic.ContainsKey(key))
        {
            return true;
        }
        return false;
    }

    public static string GetContent(string key, object arg0)
    {
        // If the key is missing, the key itself becomes the format string; for example, "score"
        // with 5 formats to "score".
        return string.Format(GetContent(key), arg0);
    }

    public static string GetContent(string key, object arg0, object arg1)
    {
        return string.Format(GetContent(key), arg0, arg1);
    }

    public static string GetContent(string key, object arg0, object arg1, object arg2)
    {
        return string.Format(GetContent(key), arg0, arg1, arg2);
    }

    public static string GetContent(string key, params object[] args)
    {
        return string.Format(GetContent(key), args);
    }

    public static void Init()
    {
        // Clears whatever table map is currently held, including one given earlier to LoadData.
        _needProcessKeyCacheDic.Clear();
        _languageKeyMap.Clear();
        _languageKeyMap["Chinese"] = new Dictionary<string, string>
        {
            { "public272","开始加载版本文件..." },
            { "public285", "获取配置失败，点我重新加载"},
            { "public283", "游戏功能有更新，稍后将自动重启以完成更新"},
            { "public282", "资源更新出错，[u]点我[/u]重新开始更新"},
            { "public3309","您的游戏版本太老, 无法自动更新到最新版本，[u]请点我下载[/u]最新版本的游戏"},
            { "Condition009", "鉴于您长时间登录未成功，请再试一次或[008000]联系客服[-]"},
            { "loading_tips_1", ""},           { "loading_tips_2", ""},           { "loading_tips_3", ""},           { "loading_tips_4", ""},           { "loading_tips_5", ""}
        };

        _languageKeyMap["English"] = new Dictionary<string, string>
        {
            { "public272","Loading configuration files..." },
            { "public285", "Load configuration failed，click here to reload"},
            { "public283", "Game updated, it will auto restart later"},
            { "public282", "Resource update failed，[u]click here[/u] to reload"},
            { "public3309","Install version is too old.[u]Please click here[/u] to download the lastest version"},
            { "Condition009", "Your sign-in attempt has failed, please try again later or [008000]contact customer service[-]"},
            { "loading_tips_1", ""},           { "loading_tips_2", ""},           { "loading_tips_3", ""},           { "loading_tips_4", ""},           { "loading_tips_5", ""}
        };


        // Add throws on a key that is already present, so these keys must differ from those in the
        // initializer above.
        _languageKeyMap["Chinese"].Add("account_err_connFailed", "连接失败，请重启重试");
        _languageKeyMap["Chinese"].Add("game_state_enter", "正在进入游戏…");
        _languageKeyMap["Chinese"].Add("game_state_init", "正在初始化…");
        _languageKeyMap["Chinese"].Add("asset_update_complete", "更新完毕");
        _languageKeyMap["Chinese"].Add("asset_update_download_asset", "正在更新资源");
        _languageKeyMap["Chinese"].Add("asset_update_compare_asset", "正在对比资源");
        _languageKeyMap["Chinese"].Add("asset_update_unzip_asset", "正在解压本地资源");
        _languageKeyMap["Chinese"].Add("asset_update_check_asset", "正在检查是否有更新");
        _languageKeyMap["Chinese"].Add("app_event_quit", "游戏的最新版本已经上线了，快去更新游戏，抢先体验吧！");
        _languageKeyMap["Chinese"].Add("app_event_quit_title", "版本更新");
        _languageKeyMap["Chinese"].Add("app_event_quit_button", "更新");
        _languageKeyMap["Chinese"].Add("app_config_download_failed", "配置文件更新失败，请确认网络连接正确，重新启动游戏");
        //New Version
        _languageKeyMap["English"].Add("account_err_connFailed", "Connect Failed");
        _languageKeyMap["English"].Add("game_state_enter", "Enter Game…");
        _languageKeyMap["English"].Add("game_state_init", "Init Game…");
        _languageKeyMap["English"].Add("asset_update_complete", "Update is complete");
        _languageKeyMap["English"].Add("asset_update_download_asset", "Downloading updates…");
        _languageKeyMap["English"].Add("asset_update_compare_asset", "Compare asset…");
        _languageKeyMap["English"].Add("asset_update_unzip_asset", "Unzip local asset…");
        _languageKeyMap["English"].Add("asset_update_check_asset", "Connecting server…");
        _languageKeyMap["English"].Add("app_event_quit", "Good news! A new version of Bowling Clash is available.");
        _languageKeyMap["English"].Add("app_event_quit_title", "Update is available!");
        _languageKeyMap["English"].Add("app_event_quit_button", "Update");
        _languageKeyMap["English"].Add("app_config_download_failed", "Config file download failed,please restart game to retry.");

        // Assigning through the setter selects the active table. A saved preference wins over the
        // system language name; with nothing saved on a Japanese system the name is "Japanese",
        // which has no built-in table, so English is used.
        currentLanguage = PlayerPrefs.GetString("Language", Application.systemLanguage.ToString());
        Debug.Log("[Language] currentLanguage is:" + currentLanguage);
        Debug.Log("[Language] sytemLanguage is:" + Application.systemLanguage);
    }
    /// <summary>
    /// Before Init or LoadData no table is selected, so every lookup returns its key.
    /// </summary>
    private static string _currentLanguage = "Chinese";
    public static string currentLanguage
    {
        get
        {
            return _currentLanguage;
        }
        set
        {
            _currentLanguage = value;
            // Every assignment reselects the table and may rewrite the stored name.
            RefreshKeyMap();
        }
    }

    private static void RefreshKeyMap()
    {
        // Any name that contains "Chinese" but not "Traditional", such as "ChineseSimplified", is
        // stored as "Chinese", so the getter then returns "Chinese".
        if (_currentLanguage.Contains("Chinese") && !_currentLanguage.Contains("Traditional"))
        {
            _currentLanguage = "Chinese";
        }

        // A name with no table falls back to "English". That table must exist in the map, or the
        // indexer throws KeyNotFoundException.
        if (!_languageKeyMap.ContainsKey(_currentLanguage))
        {
            _languageDic = _languageKeyMap["English"];
        }
        else
        {
            _languageDic = _languageKeyMap[_currentLanguage];
        }
    }

    public static void LoadData(Dictionary<string, Dictionary<string, string>> languageKeyMap)
    {
        // The passed dictionary is held by reference and becomes the only source of text; the
        // built-in tables are dropped.
        _languageKeyMap = languageKeyMap;
        RefreshKeyMap();
    }

    public static string GetLanguageKeyByLanguage()
    {
        // Reads the normalized name, so "ChineseSimplified" yields "ZN"; names not listed yield
        // "EN".
        switch (currentLanguage)
        {
            case "English":

                return "EN";
            case "Chinese":

                return "ZN";
            case "ChineseTraditional":

                return "ZNTW";
            case "Thai":

                return "TH";
        }
        return "EN";
    }
}
