using System;
using System.Collections.Generic;
using System.IO;
using FennoDor.Core.Utils;
using UnityEngine;

namespace FennoDor.Core.AssetManagement
{
    /// <summary>
    /// A helper class that associate the master definition for check out on the WUI
    /// </summary>
    public class MasterDefToolModel : ScriptableObject
    {
        /// <summary>
        /// Data entry entire for serialization and visualization on WUI
        /// </summary>
        [Serializable]
        public struct MasterDefDataEntry
        {
            public string EntryName;
            public string RemoteSubFolder;
            public string LocalSubFolder;
            /// <summary>
            /// The four fields above and DataType are shown for display; the hash and size below are
            /// serialized too but hidden, so they survive a reload of the asset.
            /// </summary>
            public bool IsRemote;

            //NOT FIELDS FOR VISUALISATION - START
            [HideInInspector]
            public string DataHash;
            [HideInInspector]
            public long SizeInBytes;
            //NOT FIELDS FOR VISUALISATION - END

            public AssetDataTypes DataType;
        }

        /// <summary>
        /// The refrence to the MsterDef file
        /// </summary>
        public MasterDefinitionModel MasterDef;

        /// <summary>
        /// List of entries obtain from the MasterDef file. This must be serializable for visualisation and editing on WUI
        /// </summary>
        public List<MasterDefDataEntry> DataEntries = new List<MasterDefDataEntry>();

        /// <summary>
        /// Load MasterDef file as Serialized data at givent file path
        /// </summary>
        public void LoadFormFile(string filePath)
        {
            if (File.Exists(filePath) == false)
            {
                Debug.LogWarningFormat("[MasterDefTool] Master definition file \"{0}\" does not exist. Creating an empty one.", filePath);
                // In this branch PopulateToolData is not called, so DataEntries keeps whatever it
                // already held.
                MasterDef = new MasterDefinitionModel();
            }
            else
            {
                MasterDef = AssetDataModel.DeserializeFromFile<MasterDefinitionModel>(filePath);
                if (MasterDef == null)
                {
                    Debug.LogErrorFormat("[MasterDefTool] \"{0}\" is not a valid master defintion file.", filePath);
                    // MasterDef is left null here, and DataEntries is not touched.
                    return;
                }

                // The entries of the file replace those already listed.
                PopulateToolData();
            }
        }

        /// <summary>
        /// Save MasterDef model data to file
        /// </summary>
        public bool SaveToFile(string filePath)
        {
            MasterDefinitionModel newMasterDef = new MasterDefinitionModel();

            //populate the new instance of MasterDef
            foreach (var entry in DataEntries)
            {
                //check if asset bundle exist
                string bundlePath = string.Empty;
                if (string.IsNullOrEmpty(entry.LocalSubFolder) || 
                    entry.LocalSubFolder == Path.AltDirectorySeparatorChar.ToString() ||
                    entry.LocalSubFolder == Path.DirectorySeparatorChar.ToString())
                {
                    // An empty or lone-separator sub-folder means the bundle sits directly in the
                    // output folder.
                    bundlePath = Path.Combine(PlatformUtility.GetAssetBundleOutputPath(false), entry.EntryName);
                }
                else
                {
                    var relPath = Path.Combine(entry.LocalSubFolder, entry.EntryName);
                    // This is plain concatenation, so the output path must end with a separator,
                    // and the sub-folder should begin with one, for the path to be well formed.
                    bundlePath = PlatformUtility.GetAssetBundleOutputPath(false) + relPath;
                }


                // A missing bundle is only logged; the entry is still written to the new
                // definition.
                bool exist = File.Exists(bundlePath);
                if(exist == false)
                {
                    Debug.LogErrorFormat("[MasterDefToolModel] Asset bundle \"{0}\" does not exist, please verifythe name is correct and asset bundle has been built.", bundlePath);
                }

                //generate new RemoteDataEntry and add it newMasterDef
                RemoteDataEntry newEntry = new RemoteDataEntry()
                {
                    EntryName = entry.EntryName,
                    DataHash = entry.DataHash,
                    RemoteSubFolder = entry.RemoteSubFolder,
                    LocalSubFolder = entry.LocalSubFolder,
                    DataType = entry.DataType,
                    SizeInBytes = entry.SizeInBytes,
                    IsRemote = entry.IsRemote,
                };

                // A null LocalSubFolder, which the check above allowed through, counts as empty.
                var key = Path.Combine(entry.LocalSubFolder ?? string.Empty, entry.EntryName); //window is \ mac/linus is /
                key = key.TrimStart('/', '\\', ' '); //remove front '/'
                // Two entries sharing a sub-folder and name abort the save before anything is
                // written.
                if (newMasterDef.DataEntryDict.TryAdd(key, newEntry) == false)
                {
                    Debug.LogErrorFormat("[MasterDefToolModel] Entry \"{0}\" is listed twice.", key);
                    return false;
                }
            }

            string serializedData = AssetDataModel.SerializeData(newMasterDef);
            try
            {
                // The existing file is overwritten, not appended to.
                using (StreamWriter sw = new StreamWriter(filePath, false))
                {
                    sw.Write(serializedData);
                    Debug.LogFormat("[MasterDefTool] New master definition value has been saved to \"{0}\"", filePath);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// function in overall class of MasterDefTool
        /// </summary>
        private void PopulateToolData()
        {
            if (MasterDef != null)
            {
                DataEntries.Clear();
                foreach (var entry in MasterDef.DataEntryDict)
                {
                    MasterDefDataEntry entryModel = new MasterDefDataEntry();
                    entryModel.EntryName = entry.Value.EntryName;
                    entryModel.DataHash = entry.Value.DataHash;
                    entryModel.RemoteSubFolder = entry.Value.RemoteSubFolder;
                    entryModel.LocalSubFolder = entry.Value.LocalSubFolder;
                    entryModel.DataType = entry.Value.DataType;
                    entryModel.SizeInBytes = entry.Value.SizeInBytes;
                    entryModel.IsRemote = entry.Value.IsRemote;

                    DataEntries.Add(entryModel);
                }
            }
        }
        [UnityEngine.ContextMenu("AddEntry")]
        public void AddEntry()
        {
            // The placeholder hash "n/a" is saved until the real hash is filled in.
            MasterDefDataEntry entry = new MasterDefDataEntry()
            {
                EntryName = "NewEntry",
                DataHash = "n/a",
                RemoteSubFolder = string.Empty,
                LocalSubFolder = string.Empty,
                DataType = AssetDataTypes.AssetBundle,
                SizeInBytes = 0,
                IsRemote = false
            };

            DataEntries.Add(entry);
        }

        void OnDestroy()
        {
            // Clearing on destroy drops the references so the asset holds no stale model.
            DataEntries.Clear();
            MasterDef = null;
        }
    }

}
