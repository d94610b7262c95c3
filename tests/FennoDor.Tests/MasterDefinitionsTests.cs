/*
 * Round-trips a master definition file. AssetDataModel serializes a MasterDefinitionModel,
 * MasterDefToolModel loads it, adds an entry and saves it, and the file is read back. The tests
 * check entry keys, the size total, remote and local URIs, how missing, empty and duplicate inputs
 * are handled, and the serialization hooks.
 */
using System;
using System.IO;
using FennoDor.Core.AssetManagement;
using FennoDor.Core.Utils;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 4: MasterDefToolModel edits a master definition file that MasterDefinitionModel reads.
    /// </summary>
    public class MasterDefinitionsTests : EngineTest
    {
        private static readonly string DefinitionPath = Path.Combine(Data, "master_definition.json");

        [Fact]
        public void ToolLoadsAddsAnEntryAndSavesADefinitionThatReadsBack()
        {
            var definition = new MasterDefinitionModel();
            // Entry with local folder "ui"; once saved, its key becomes "ui/title", the folder
            // joined to the name. The "base" entry has no folder and keeps its bare name.
            definition.DataEntryDict["title"] = Entry("title", "ui", "/ui", 100);
            definition.DataEntryDict["base"] = Entry("base", "", "", 20);
            AssetDataModel.SerializeDataToFile(definition, DefinitionPath);
            var tool = ScriptableObject.CreateInstance<MasterDefToolModel>();

            tool.LoadFormFile(DefinitionPath);
            tool.AddEntry();
            Assert.True(tool.SaveToFile(DefinitionPath));

            var saved = AssetDataModel.DeserializeFromFile<MasterDefinitionModel>(DefinitionPath);
            Assert.Equal(new[] { "ui/title", "base", "NewEntry" }, saved.DataEntryDict.Keys);
            // 100 + 20 = 120; the entry added by AddEntry contributes nothing to the total.
            Assert.Equal(120, saved.TotalSizeInBytes);
            Assert.Equal("h-title", saved.DataEntryDict["ui/title"].DataHash);
            // Remote URI is base URL + "/other/" + "0042" + "/" + key, and the local URI is
            // Persistent/assets/other plus the key's folders.
            PlatformUtility.Init("http://127.0.0.1:9/game", "0042");
            Assert.True(saved.TryGetFullRemoteURI("ui/title", out var remote));
            Assert.Equal("http://127.0.0.1:9/game/other/0042/ui/title", remote);
            Assert.True(saved.TryGetFullLocalURI("ui/title", out var local));
            Assert.Equal(Path.Combine(Persistent, "assets", "other", "ui", "title"), local);
            // The data type is written as its enum name rather than a number.
            Assert.Contains("\"DataType\": \"AssetBundle\"", File.ReadAllText(DefinitionPath));
        }

        [Fact]
        public void MissingFileGivesAnEmptyDefinitionAndAnInvalidOneNone()
        {
            var tool = ScriptableObject.CreateInstance<MasterDefToolModel>();
            // An entry is added before any load. A missing file then gives an empty definition,
            // but the added entry stays in DataEntries.
            tool.AddEntry();

            tool.LoadFormFile(Path.Combine(Data, "none.json"));
            Assert.Empty(tool.MasterDef.DataEntryDict);
            Assert.Single(tool.DataEntries);

            // An empty file is not a valid definition. MasterDef becomes null, an error is logged,
            // and DataEntries is left as it was.
            File.WriteAllText(DefinitionPath, "");
            var log = CaptureConsole(() => tool.LoadFormFile(DefinitionPath));
            Assert.Null(tool.MasterDef);
            Assert.Contains("is not a valid master defintion file", log);
            Assert.Single(tool.DataEntries);
        }

        [Fact]
        public void LoadingAgainReplacesTheEntriesAndTwinEntriesFailTheSave()
        {
            var definition = new MasterDefinitionModel();
            definition.DataEntryDict["base"] = Entry("base", "", "", 20);
            AssetDataModel.SerializeDataToFile(definition, DefinitionPath);
            var tool = ScriptableObject.CreateInstance<MasterDefToolModel>();

            tool.LoadFormFile(DefinitionPath);
            // A second load replaces the entries instead of appending, so one entry remains.
            tool.LoadFormFile(DefinitionPath);
            Assert.Single(tool.DataEntries);

            tool.AddEntry();
            // Both added entries are named "NewEntry". The save refuses the duplicate, returns
            // false and leaves the file holding its single entry.
            tool.AddEntry();
            var log = CaptureConsole(() => Assert.False(tool.SaveToFile(DefinitionPath)));
            Assert.Contains("\"NewEntry\" is listed twice", log);
            Assert.Single(AssetDataModel.DeserializeFromFile<MasterDefinitionModel>(DefinitionPath).DataEntryDict);
        }

        [Fact]
        public void TheModelIsWrittenBetweenItsBeforeAndAfterHooks()
        {
            var json = AssetDataModel.SerializeData(new HookedModel());

            // BeforeSerialized sets State before the JSON is built, so "prepared" is written even
            // though AfterSerialized clears it afterwards.
            Assert.Contains("\"State\": \"prepared\"", json);
        }

        private sealed class HookedModel : AssetDataModel
        {
            public string State { get; set; }

            protected override void BeforeSerialized() => State = "prepared";

            protected override void AfterSerialized() => State = null;
        }

        /// <summary>
        /// Hash is "h-" plus the name, and every entry gets the same timestamp and the AssetBundle
        /// type.
        /// </summary>
        private static RemoteDataEntry Entry(string name, string localFolder, string remoteFolder, long size)
        {
            return new RemoteDataEntry
            {
                EntryName = name, LocalSubFolder = localFolder, RemoteSubFolder = remoteFolder,
                DataHash = "h-" + name, SizeInBytes = size, TimeStamp = new DateTime(2026, 1, 1), DataType = AssetDataTypes.AssetBundle
            };
        }
    }
}
