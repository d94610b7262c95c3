/*
 * Runs the game launcher through a whole asset update against a local remote folder and checks how
 * it ends. The constructor lays out bundles in the streaming and remote folders plus a streaming
 * master definition. Each test then writes a remote master definition, or none, and calls the
 * inherited Launch. It then checks the final state flag and state text, which bundles ended up in
 * the persistent folder, and what definition was saved there.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using FennoDor.Core.AssetManagement;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 1: the launcher runs the whole asset update against the asset server stand-in.
    /// </summary>
    public class LaunchTests : EngineTest
    {
        /// <summary>
        /// Persistent folder the launcher fills, both with bundles copied from streaming assets and
        /// with downloaded ones, and where it writes saved_master_definition.json.
        /// </summary>
        private static readonly string AssetFolder = Path.Combine(Persistent, "assets", "other");

        /// <summary>
        /// Shared layout for every test. Both sides hold the "other" manifest bundle. Streaming
        /// holds "sample" with "old" and "extra" with "extra", while the remote holds only "sample"
        /// with "new". The streaming definition lists sample as a1 and extra as e1, so the hashes
        /// in a remote definition decide what has to be fetched.
        /// </summary>
        public LaunchTests()
        {
            Directory.CreateDirectory(RemoteFolder);
            WriteBundle(Path.Combine(Streaming, "other"), ("AssetBundleManifest", new byte[1]));
            WriteBundle(Path.Combine(RemoteFolder, "other"), ("AssetBundleManifest", new byte[1]));
            WriteBundle(Path.Combine(Streaming, "sample"), ("greeting", Encoding.UTF8.GetBytes("old")));
            WriteBundle(Path.Combine(Streaming, "extra"), ("greeting", Encoding.UTF8.GetBytes("extra")));
            WriteBundle(Path.Combine(RemoteFolder, "sample"), ("greeting", Encoding.UTF8.GetBytes("new")));
            WriteDefinition(Path.Combine(Streaming, "master_definition.json"), 3, new DateTime(2026, 1, 1), ("sample", "a1"), ("extra", "e1"));
        }

        [Fact]
        public void FirstRunCopiesStreamingAssetsDownloadsChangesAndSavesTheDefinition()
        {
            // Same number as the streaming definition but sample moves from a1 to b2, so sample
            // must download while extra keeps its streamed copy.
            WriteDefinition(Path.Combine(RemoteFolder, "master_definition.json"), 3, new DateTime(2026, 6, 1), ("sample", "b2"), ("extra", "e1"));

            var launcher = Launch();

            Assert.True(launcher.IsFinished);
            Assert.Equal(Language.GetContent("game_state_enter"), launcher.StateText);
            Assert.Equal("extra", BundleText(Path.Combine(AssetFolder, "extra")));
            // "new" can only come from the remote folder, so this shows the download replaced the
            // copied "old" bundle.
            Assert.Equal("new", BundleText(Path.Combine(AssetFolder, "sample")));
            var saved = AssetDataModel.DeserializeFromFile<MasterDefinitionModel>(Path.Combine(AssetFolder, "saved_master_definition.json"));
            Assert.Equal("b2", saved.DataEntryDict["sample"].DataHash);
            Assert.NotNull(AssetBundleManager.GetInstance().AssetBundleManifestInstance);
        }

        [Fact]
        public void AnAssetInASubFolderIsDownloadedIntoIt()
        {
            WriteBundle(Path.Combine(RemoteFolder, "ui", "menu"), ("greeting", Encoding.UTF8.GetBytes("menu")));
            // The "ui/menu" key carries a folder, and the entry's file is expected in a matching
            // subfolder under AssetFolder.
            WriteDefinition(Path.Combine(RemoteFolder, "master_definition.json"), 3, new DateTime(2026, 6, 1), ("sample", "a1"), ("extra", "e1"), ("ui/menu", "m1"));

            Assert.True(Launch().IsFinished);
            Assert.Equal("menu", BundleText(Path.Combine(AssetFolder, "ui", "menu")));
        }

        [Fact]
        public void AListedAssetTheServerLacksFailsTheLaunchAndKeepsTheSavedDefinition()
        {
            // "absent" is listed with a hash but no bundle for it is written to the remote folder.
            WriteDefinition(Path.Combine(RemoteFolder, "master_definition.json"), 3, new DateTime(2026, 6, 1), ("sample", "b2"), ("extra", "e1"), ("absent", "x1"));

            var launcher = Launch();

            Assert.True(launcher.IsFailed);
            Assert.Equal(Language.GetContent("app_config_download_failed"), launcher.StateText);
            // The update manager is private to GameLauncher, so reflection reads its field.
            var update = (UpdateManager)typeof(GameLauncher).GetField("_updateManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(launcher);
            // Each check starts a fresh UpdateSavedMasterDefinition enumerator and passes once its
            // first MoveNext returns false, within five seconds.
            Assert.True(EngineHost.RunUntil(() => !update.UpdateSavedMasterDefinition().MoveNext(), 5f));
            var saved = AssetDataModel.DeserializeFromFile<MasterDefinitionModel>(Path.Combine(AssetFolder, "saved_master_definition.json"));
            // The saved file still holds the streaming hash a1 rather than the remote b2.
            Assert.Equal("a1", saved.DataEntryDict["sample"].DataHash);
        }

        [Fact]
        public void DefinitionOfAnotherVersionRaisesMustUpdateNewVersion()
        {
            // Number 4 differs from the streaming definition's 3.
            WriteDefinition(Path.Combine(RemoteFolder, "master_definition.json"), 4, new DateTime(2026, 6, 1), ("sample", "b2"));
            var raised = 0;
            Action onMustUpdate = () => raised++;
            UpdateManager.MustUpdateNewVersion += onMustUpdate;
            try
            {
                var launcher = Launch();

                Assert.True(launcher.IsFailed);
                Assert.Equal(1, raised);
                Assert.Equal(Language.GetContent("app_event_quit"), launcher.StateText);
            }
            finally
            {
                // The event is static, so the handler is removed even when an assert throws;
                // otherwise it would keep counting in later tests.
                UpdateManager.MustUpdateNewVersion -= onMustUpdate;
            }
        }

        [Fact]
        public void MissingServerDefinitionReportsTheFailedDownload()
        {
            // No remote definition is written in this test, so fetching it fails.
            var launcher = Launch();

            Assert.True(launcher.IsFailed);
            Assert.Equal(Language.GetContent("app_config_download_failed"), launcher.StateText);
        }

        /// <summary>
        /// Reads the "greeting" text out of a bundle file. Unload(true) frees the bundle so the
        /// same file can be loaded again by a later call.
        /// </summary>
        private static string BundleText(string path)
        {
            var bundle = AssetBundle.LoadFromFile(path);
            var text = TextOf(bundle.LoadAsset<TextAsset>("greeting"));
            bundle.Unload(true);
            return text;
        }
    }
}
