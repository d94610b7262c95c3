/*
 * Checks hot-fix scripting end to end. Each test packs the hot-fix assembly into an "ilscripts"
 * bundle in the streaming folder and runs the launcher. It then reaches the assembly's classes
 * through a ScriptAdaptor on a GameObject, or through ScriptManager.GetInstance typed as a game
 * base class. The scripts report what runs by writing "[Hotfix]" lines, which CaptureConsole
 * collects. The last test leaves the bundle out and checks that the launcher still finishes while
 * the adaptors do nothing.
 */
using System;
using System.IO;
using System.Linq;
using FennoDor.Core.Base;
using FennoDor.Core.GameUI;
using FennoDor.ILScript;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 5: the launcher loads the tests' hot-fix assembly from the "ilscripts" bundle with its
    /// adaptors; ScriptAdaptor and ScriptManager.GetInstance run its classes.
    /// </summary>
    public class HotfixTests : EngineTest
    {
        /// <summary>
        /// Writes the same version-3 definition with no entries, and an "other" bundle holding only
        /// the manifest entry, to both the streaming and remote folders, so local and remote agree.
        /// </summary>
        public HotfixTests()
        {
            Directory.CreateDirectory(RemoteFolder);
            foreach (var folder in new[] { Streaming, RemoteFolder })
            {
                WriteDefinition(Path.Combine(folder, "master_definition.json"), 3, new DateTime(2026, 1, 1));
                WriteBundle(Path.Combine(folder, "other"), ("AssetBundleManifest", new byte[1]));
            }
        }

        [Fact]
        public void LauncherLoadsScriptsThatScriptAdaptorRunsThroughTheLifecycle()
        {
            WriteScriptBundle();
            Assert.True(Launch().IsFinished);
            var hero = new GameObject("Hero");
            // The object starts inactive, so ScriptName is set before the adaptor's Awake runs on
            // activation.
            hero.SetActive(false);
            hero.AddComponent<ScriptAdaptor>().ScriptName = "Hotfix.Lifecycle";

            var log = CaptureConsole(() =>
            {
                hero.SetActive(true);
                EngineHost.RunFrame();
                // Destroy brings OnDisable and then OnDestroy, which completes the lifecycle the
                // expected lines list.
                UnityEngine.Object.Destroy(hero);
            });

            // Only lines tagged "[Hotfix]" are compared, so other console output does not affect
            // the check.
            var lines = log.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[Hotfix]"));
            Assert.Equal(new[] { "[Hotfix] Awake Hero", "[Hotfix] OnEnable", "[Hotfix] Start", "[Hotfix] OnDisable", "[Hotfix] OnDestroy" }, lines);
        }

        [Fact]
        public void UiScriptIsReachedThroughItsAdaptorAndFallsBackToTheBase()
        {
            WriteScriptBundle();
            Assert.True(Launch().IsFinished);
            var panel = new GameObject("Panel");
            // The panel starts inactive, so Show's activation can be observed.
            panel.SetActive(false);

            // The popup is created by name and typed as the game's UIPopupBase, so the calls below
            // go through that base API.
            var popup = ScriptManager.GetInstance<UIPopupBase>("Hotfix.Popup");

            Assert.Equal(UIComponentType.Popup, popup.Type);
            var log = CaptureConsole(() =>
            {
                Assert.True(popup.Init(panel));
                popup.Show("data");
            });
            Assert.Contains("[Hotfix] Refresh", log);
            // Show is expected to activate the panel and keep the data it was given, and Hide to
            // deactivate the panel again.
            Assert.True(panel.activeSelf);
            Assert.Equal("data", popup.Data);
            popup.Hide();
            Assert.False(panel.activeSelf);
        }

        [Fact]
        public void AnEntityScriptsBaseInitSetsTheObjectOnWhatTheGameHolds()
        {
            WriteScriptBundle();
            Assert.True(Launch().IsFinished);
            var go = new GameObject("Hero");

            var hero = ScriptManager.GetInstance<GameEntity>("Hotfix.HeroEntity");

            // Init runs the script's own code, which logs the object's name, and the base Init,
            // which stores the object as GameObject.
            Assert.Contains("[Hotfix] Hero Hero", CaptureConsole(() => Assert.True(hero.Init(go))));
            Assert.Same(go, hero.GameObject);
        }

        [Fact]
        public void APanelScriptSeesTheViewThatTheGameHandedToItsAdaptor()
        {
            WriteScriptBundle();
            Assert.True(Launch().IsFinished);
            var panel = ScriptManager.GetInstance<UIPanelBase>("Hotfix.ScorePanel");

            var log = CaptureConsole(() =>
            {
                Assert.True(panel.Init(new GameObject("Score")));
                // The panel is given an int, and the script reports it together with the name of
                // the view from Init.
                panel.Show(42);
            });

            Assert.Contains("[Hotfix] OnInit Score", log);
            Assert.Contains("[Hotfix] Score 42 on Score", log);
        }

        [Fact]
        public void WithoutTheScriptBundleTheLauncherGoesOnAndAdaptorsStayIdle()
        {
            GameLauncher launcher = null;
            var log = CaptureConsole(() => launcher = Launch());
            Assert.True(launcher.IsFinished);
            // A missing bundle is only logged as an error, and the launcher goes on; afterwards no
            // script can be loaded by name.
            Assert.Contains("Error: script not loaded", log);
            Assert.Null(ScriptManager.LoadScript("Hotfix.Lifecycle"));

            var hero = new GameObject("Hero");
            hero.SetActive(false);
            hero.AddComponent<ScriptAdaptor>().ScriptName = "Hotfix.Lifecycle";
            log = CaptureConsole(() =>
            {
                hero.SetActive(true);
                EngineHost.RunFrame();
                UnityEngine.Object.Destroy(hero);
            });

            // The adaptor reports that it could not instance the script, with no script output and
            // no "Error" text.
            Assert.Contains("cant instance the script", log);
            Assert.DoesNotContain("[Hotfix]", log);
            Assert.DoesNotContain("Error", log);
        }

        private static void WriteScriptBundle()
        {
            // The assembly is read from the test output folder and packed under its file name as
            // the only entry of the ilscripts bundle.
            var dll = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "hotfixProject.dll"));
            WriteBundle(Path.Combine(Streaming, "ilscripts"), ("hotfixProject.dll", dll));
        }

    }
}
