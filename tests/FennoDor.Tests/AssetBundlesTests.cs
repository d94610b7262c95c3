/*
 * Tests for loading asset bundles. Each test builds a manager through LoadManager over the
 * streaming and persistent folders that the constructor fills. It then checks which copy of a
 * bundle is read, how the manifest is chosen, how a bundle is fetched from a local static file
 * server, and how failures and unloads are reported. The constructor's files set up three cases by
 * hash: a bundle unchanged between the two definitions, one that changed, and one listed only in
 * the saved definition with no file until it is downloaded. Tests pump engine frames with
 * EngineHost so that asynchronous loads and downloads can finish.
 */
using System;
using System.IO;
using System.Text;
using FennoDor.Core.AssetManagement;
using FennoDor.Core.Utils;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 3: AssetBundleManager loads bundles from the folder the UpdateManager names for each,
    /// and RemoteAssetBundleLoader downloads a bundle for it.
    /// </summary>
    public class AssetBundlesTests : EngineTest
    {
        /// <summary>
        /// Persistent folder for the "other" group. It holds the saved definition and the
        /// downloaded bundle copies, and the error for a missing listed bundle points into it.
        /// </summary>
        private static readonly string AssetFolder = Path.Combine(Persistent, "assets", "other");

        public AssetBundlesTests()
        {
            // The saved definition is newer than the streaming one and is kept: "shared" has the
            // same hash in both, "changed" another hash, "remote" is only saved.
            WriteDefinition(Path.Combine(Streaming, "master_definition.json"), 3, new DateTime(2026, 1, 1), ("shared", "s1"), ("changed", "c1"));
            WriteDefinition(Path.Combine(AssetFolder, "saved_master_definition.json"), 3, new DateTime(2026, 6, 1), ("shared", "s1"), ("changed", "c2"), ("remote", "r1"));
            // Both copies of "other" carry a manifest entry and a "build" text, so a test can tell
            // from that text whether the streaming copy or the downloaded copy was read.
            WriteBundle(Path.Combine(Streaming, "other"), ("AssetBundleManifest", new byte[1]), ("build", Encoding.UTF8.GetBytes("bundled")));
            WriteBundle(Path.Combine(AssetFolder, "other"), ("AssetBundleManifest", new byte[1]), ("build", Encoding.UTF8.GetBytes("downloaded")));
            WriteBundle(Path.Combine(Streaming, "shared"), ("greeting", Encoding.UTF8.GetBytes("shared")));
            WriteBundle(Path.Combine(Streaming, "changed"), ("greeting", Encoding.UTF8.GetBytes("old")));
            // Only "changed" has a persistent copy, and its text "new" (against "old") shows which
            // folder was chosen. "remote" gets no file here.
            WriteBundle(Path.Combine(AssetFolder, "changed"), ("greeting", Encoding.UTF8.GetBytes("new")));
        }

        [Fact]
        public void LoadsSyncAndAsyncFromTheFolderTheUpdateManagerNamesAndLoadsTheManifest()
        {
            var manager = LoadManager(out _);

            // The hash is the same in both definitions, so this reads the streaming bundle.
            Assert.Equal("shared", TextOf(manager.LoadAssetSync<TextAsset>("shared", "greeting")));
            // The async asset load and the manifest load run side by side. RunUntil pumps frames
            // until both report done, or until the limit of 5 passes.
            var load = manager.LoadAssetAsync<TextAsset>("changed", "greeting");
            var manifest = manager.LoadManifest();
            Assert.True(EngineHost.RunUntil(() => load.IsDone() && manifest.IsDone(), 5f));
            // The saved hash for "changed" differs from the bundled one, so the asset comes from
            // the persistent copy.
            Assert.Equal("new", TextOf(load.GetAsset()));
            Assert.NotNull(manager.AssetBundleManifestInstance);
        }

        [Fact]
        public void TheManifestIsTheOneTheUpdateDownloadedUntilANewerBundledDefinitionBringsItsOwn()
        {
            // Two passes. With a bundled definition older than the saved one, the downloaded
            // manifest is kept. With a newer one, the streaming manifest is used.
            foreach (var (bundledOn, build) in new[] { (new DateTime(2026, 1, 1), "downloaded"), (new DateTime(2026, 9, 1), "bundled") })
            {
                WriteDefinition(Path.Combine(Streaming, "master_definition.json"), 3, bundledOn, ("shared", "s1"), ("changed", "c1"));
                var manager = LoadManager(out _);

                Assert.True(EngineHost.RunUntil(manager.LoadManifest().IsDone, 5f));
                Assert.True(manager.TryGetLoadedAssetBundle("other", out var manifest, out _));
                Assert.Equal(build, TextOf(manifest.AssetBundle.LoadAsset<TextAsset>("build")));
                // Unloads "other" so that the second pass starts with it not loaded.
                manager.UnloadAssetBundle("other", true);
            }
        }

        [Fact]
        public void WithoutABundledDefinitionTheSavedOneIsLoadedAndItsAssetsAreReadFromPersistent()
        {
            // Without a bundled definition, only the saved definition is left to load.
            File.Delete(Path.Combine(Streaming, "master_definition.json"));

            LoadManager(out var updateManager);

            // Even the unchanged "shared" bundle is then rooted at the full persistent data path.
            Assert.Equal(PlatformUtility.GetFullPersistentDataPath(), updateManager.GetAssetRootPath("shared"));
        }

        [Fact]
        public void RemoteLoaderDownloadsABundleThatThenLoadsAndReportsAFailedOne()
        {
            // The bundle exists only in RemoteFolder, not in the local asset folder.
            WriteBundle(Path.Combine(RemoteFolder, "remote"), ("greeting", Encoding.UTF8.GetBytes("remote")));
            var manager = LoadManager(out _);
            // So a sync load before the download returns null.
            Assert.Null(manager.LoadAssetBundleSync("remote"));
            using (var server = new StaticFileServer(ServerFolder))
            {
                server.Start();
                PlatformUtility.Init(server.Url, "0001");
                DownloadManager.Init();
                // Hooking the pump to the frame event lets downloads advance while RunUntil runs
                // frames.
                EngineHost.FrameUpdate += DownloadManager.GetInstance().PumpDownloader;

                var loader = new RemoteAssetBundleLoader("remote");
                var missing = new RemoteAssetBundleLoader("absent");
                // Nullable, so that "callback not run yet" is different from a false result.
                bool? loaded = null, failed = null;
                loader.OnCompleted = ok => loaded = ok;
                missing.OnCompleted = ok => failed = ok;
                loader.Start();
                missing.Start();
                Assert.True(EngineHost.RunUntil(() => loaded.HasValue && failed.HasValue, 20f));

                Assert.True(loaded);
                Assert.True(loader.IsDone && missing.IsDone);
                Assert.Equal("remote", TextOf(loader.GetBundle().LoadAsset<TextAsset>("greeting")));
                // A finished download leaves the bundle registered as loaded, with no error.
                Assert.True(manager.TryGetLoadedAssetBundle("remote", out _, out var error));
                Assert.Null(error);
                Assert.False(failed);
                Assert.NotNull(missing.ErrorMessage);
                // A failed download leaves no file behind in the asset folder.
                Assert.False(File.Exists(Path.Combine(AssetFolder, "absent")));
            }
        }

        [Fact]
        public void UnknownBundlesAreReadFromStreamingAndAMissingOneGivesNullWithItsError()
        {
            var manager = LoadManager(out var updateManager);
            // A name listed in neither definition is rooted at the streaming folder.
            Assert.Equal(Streaming, updateManager.GetAssetRootPath("unknown"));

            // "remote" is listed in the saved definition but has no file. Within two frames the
            // load ends with progress 0, a null asset, and an error naming the missing persistent
            // path.
            var load = manager.LoadAssetAsync<TextAsset>("remote", "greeting");
            EngineHost.RunFrames(2);

            Assert.True(load.IsDone());
            Assert.Equal(0f, load.Progress);
            Assert.Null(load.GetAsset());
            Assert.False(manager.TryGetLoadedAssetBundle("remote", out _, out var error));
            Assert.Contains(Path.Combine(AssetFolder, "remote"), error);
        }

        [Fact]
        public void AnUnloadedBundleIsForgottenAndLoadedAfresh()
        {
            var manager = LoadManager(out _);
            var first = manager.LoadAssetBundleSync("shared");

            manager.UnloadAssetBundle("shared", true);

            Assert.False(manager.TryGetLoadedAssetBundle("shared", out _, out _));
            var second = manager.LoadAssetBundleSync("shared");
            // Loading again after an unload gives a new object, not the one that was unloaded.
            Assert.NotSame(first, second);
            Assert.Equal("shared", TextOf(second.AssetBundle.LoadAsset<TextAsset>("greeting")));
        }
    }
}
