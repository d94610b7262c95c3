/*
 * Exercises the static Language service and the two components that use it. Init picks the current
 * language from a saved "Language" PlayerPrefs value or from the system language. GetContent looks
 * keys up and formats arguments into them. GetProcessedText resolves "@key@" forms and keeps
 * results until the next Init. LoadData swaps in new tables. LocalizeText and LocalizeTextMesh
 * write their key's text when their object becomes active.
 */
using System.Collections.Generic;
using FennoDor.Core.LanguageSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 6: Localization (Language, LocalizeText, LocalizeTextMesh).
    /// </summary>
    public class LocalizationTests : EngineTest
    {
        /// <summary>
        /// Language keeps static state and PlayerPrefs outlive a test, so both are reset before the
        /// base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            PlayerPrefs.DeleteAll();
            Language.Init();
            base.Dispose();
        }

        [Fact]
        public void SavedLanguageFormsAndFallbackReachTheLocalizedTexts()
        {
            PlayerPrefs.SetString("Language", "Chinese");
            Language.Init();

            Assert.Equal("Chinese", Language.currentLanguage);
            Assert.Equal("正在进入游戏…", Language.GetContent("game_state_enter"));
            Assert.Equal("更新", Language.GetProcessedText("@app_event_quit_button@"));

            // French has no table of its own, yet the key still resolves to a text.
            Language.currentLanguage = "French";
            Assert.Equal("Update is complete", Language.GetContent("asset_update_complete"));

            // Only an English table remains and the current language is still French, so the
            // English entries answer. "{0} has {1} points" with "Ann" and 7 becomes "Ann has 7
            // points".
            Language.LoadData(new Dictionary<string, Dictionary<string, string>>
            {
                ["English"] = new Dictionary<string, string> { ["score"] = "{0} has {1} points", ["title"] = "Bowling" }
            });
            Assert.Equal("Ann has 7 points", Language.GetContent("score", "Ann", 7));

            var go = new GameObject("Title");
            // The object is inactive so the private keys can be set before activation, which is
            // when the components fill in their text.
            go.SetActive(false);
            var text = go.AddComponent<LocalizeText>();
            SetField(text, "_lockey", "title");
            var mesh = go.AddComponent<LocalizeTextMesh>();
            SetField(mesh, "_lockey", "score");
            go.SetActive(true);

            Assert.Equal("Bowling", go.GetComponent<Text>().text);
            // The component is given no arguments, so the raw "{0} has {1} points" template is
            // shown.
            Assert.Equal("{0} has {1} points", go.GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void LanguageNamesCollapseFallBackAndGiveTheirCodes()
        {
            // ChineseSimplified collapses to "Chinese", which has the key ZN and the translation
            // code zh-CN.
            Application.systemLanguage = SystemLanguage.ChineseSimplified;
            Language.Init();
            Assert.Equal("Chinese", Language.currentLanguage);
            Assert.Equal("ZN", Language.GetLanguageKeyByLanguage());
            Assert.Equal("zh-CN", Language.GetSystemLanguageTranslationCode());

            // ChineseTraditional stays distinct with key ZNTW, but it has no entry for this key
            // and gets the fallback "Update".
            Language.currentLanguage = "ChineseTraditional";
            Assert.Equal("ChineseTraditional", Language.currentLanguage);
            Assert.Equal("ZNTW", Language.GetLanguageKeyByLanguage());
            Assert.Equal("Update", Language.GetContent("app_event_quit_button"));

            Language.currentLanguage = "Thai";
            Assert.Equal("TH", Language.GetLanguageKeyByLanguage());
            Language.currentLanguage = "French";
            Assert.Equal("EN", Language.GetLanguageKeyByLanguage());

            // An unmapped system language gives "en". A missing key comes back as itself, a null
            // key gives null, and HasContent reports false.
            Application.systemLanguage = SystemLanguage.SerboCroatian;
            Assert.Equal("en", Language.GetSystemLanguageTranslationCode());
            Assert.Equal("missing_key", Language.GetContent("missing_key"));
            Assert.Null(Language.GetContent(null));
            Assert.False(Language.HasContent("missing_key"));
        }

        [Fact]
        public void ProcessedTextKeepsPlainStringsAndIsCachedUntilInit()
        {
            // Init also empties the processed-text cache, so this test starts without cached
            // entries.
            Language.Init();

            // A string without an @ pair comes back unchanged, a lone "@" too, and an empty string
            // gives null. Passing true accepts the outer x characters in place of @ around the
            // key.
            Assert.Equal("plain", Language.GetProcessedText("plain"));
            Assert.Equal("@", Language.GetProcessedText("@"));
            Assert.Null(Language.GetProcessedText(""));
            Assert.Equal("Update", Language.GetProcessedText("xapp_event_quit_buttonx", true));
            Assert.Equal("Update", Language.GetProcessedText("@app_event_quit_button@"));

            // Setting currentLanguage alone leaves the cached English result in place. Only the
            // Init below clears it.
            Language.currentLanguage = "Chinese";
            Assert.Equal("Update", Language.GetProcessedText("@app_event_quit_button@"));

            PlayerPrefs.SetString("Language", "Chinese");
            Language.Init();
            Assert.Equal("更新", Language.GetProcessedText("@app_event_quit_button@"));
        }

        /// <summary>
        /// Writes a private instance field by name through reflection.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
