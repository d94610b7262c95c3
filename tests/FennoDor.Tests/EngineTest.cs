using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;
using FennoDor.Core.AssetManagement;
using FennoDor.Core.Utils;
using Stubs.Servers;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FennoDor.Tests
{
    /// <summary>
    /// The host's part shared by the tests: a fresh engine and empty persistent, streaming and data
    /// folders for each test (PlatformUtility keeps the first persistent path it reads, so the
    /// folders stay the same for the whole run).
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected static readonly string Root = Path.Combine(Path.GetTempPath(), "fennodor-tests-" + Environment.ProcessId);
        protected static readonly string Persistent = Path.Combine(Root, "persistent");
        protected static readonly string Streaming = Path.Combine(Root, "streaming");
        protected static readonly string Data = Path.Combine(Root, "data");

        /// <summary>
        /// The folder the tests' stand-in servers serve; "other/0001" under it is what the
        /// launcher reads as the remote assets.
        /// </summary>
        protected static readonly string ServerFolder = Path.Combine(Root, "server");
        protected static readonly string RemoteFolder = Path.Combine(ServerFolder, "other", "0001");

        /// <summary>
        /// The example's sample assets: "server" for the asset server, "streaming" for the
        /// streaming assets.
        /// </summary>
        protected static readonly string SampleAssets = Path.Combine(AppContext.BaseDirectory, "assets");

        protected EngineTest()
        {
            EngineHost.Reset();
            foreach (var folder in new[] { Persistent, Streaming, Data, ServerFolder })
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
            }

            Application.persistentDataPath = Persistent;
            Application.streamingAssetsPath = Streaming;
            Application.dataPath = Data;
            Application.systemLanguage = SystemLanguage.English;
            PlayerPrefs.DeleteAll();
        }

        public virtual void Dispose()
        {
            DownloadManager.Uninit();
            EngineHost.Reset();
        }

        /// <summary>
        /// Runs the game's launcher against the asset server stand-in over ServerFolder until it
        /// has finished or failed.
        /// </summary>
        protected static GameLauncher Launch()
        {
            using (var server = new StaticFileServer(ServerFolder))
            {
                server.Start();
                var launcher = new GameObject("Launcher").AddComponent<GameLauncher>();
                launcher.AssetServerUrl = server.Url;
                launcher.AssetVersion = "0001";
                EngineHost.RunUntil(() => launcher.IsFinished || launcher.IsFailed, 30f);
                return launcher;
            }
        }

        /// <summary>
        /// Runs the action and gives what it wrote to the console.
        /// </summary>
        protected static string CaptureConsole(Action action)
        {
            var console = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }

            return writer.ToString();
        }

        /// <summary>
        /// Creates an object under the parent, keeping its local position.
        /// </summary>
        protected static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Writes a master definition whose entries are asset bundles named by path ("ui/menu" is
        /// "menu" in sub-folder "ui"), all with the definition's timestamp; an entry named
        /// "remote" is a remote one.
        /// </summary>
        protected static void WriteDefinition(string path, long version, DateTime timeStamp, params (string Name, string Hash)[] entries)
        {
            var definition = new MasterDefinitionModel { Version = version, TimeStamp = timeStamp };
            foreach (var entry in entries)
            {
                definition.DataEntryDict[entry.Name] = new RemoteDataEntry
                {
                    EntryName = Path.GetFileName(entry.Name), LocalSubFolder = Path.GetDirectoryName(entry.Name), RemoteSubFolder = Path.GetDirectoryName(entry.Name),
                    DataHash = entry.Hash, TimeStamp = timeStamp, SizeInBytes = 100, DataType = AssetDataTypes.AssetBundle, IsRemote = entry.Name == "remote"
                };
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            AssetDataModel.SerializeDataToFile(definition, path);
        }

        /// <summary>
        /// Settles the saved master definition with a new UpdateManager, as the launcher's first
        /// step does, and hands that manager to the AssetBundleManager, which it gives.
        /// </summary>
        protected static AssetBundleManager LoadManager(out UpdateManager updateManager)
        {
            var loaded = false;
            updateManager = new UpdateManager("3");
            CoroutineUtility.UtilityStartCoroutine(Then(updateManager.LoadSavedMasterDefinition(), () => loaded = true));
            Assert.True(EngineHost.RunUntil(() => loaded, 5f));
            AssetBundleManager.GetInstance().SetUpdateManager(updateManager);
            return AssetBundleManager.GetInstance();
        }

        private static IEnumerator Then(IEnumerator routine, Action done)
        {
            yield return routine;
            done();
        }

        /// <summary>
        /// The text of a text asset, read as UTF-8.
        /// </summary>
        protected static string TextOf(TextAsset asset)
        {
            return Encoding.UTF8.GetString(asset.bytes);
        }

        /// <summary>
        /// Writes a bundle file of the engine stand-in: a zip archive, one text entry per asset.
        /// </summary>
        protected static void WriteBundle(string path, params (string AssetName, byte[] Bytes)[] assets)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var asset in assets)
                {
                    using (var stream = zip.CreateEntry(asset.AssetName).Open())
                        stream.Write(asset.Bytes, 0, asset.Bytes.Length);
                }
            }
        }
    }
}
