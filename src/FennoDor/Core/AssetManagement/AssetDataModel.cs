/*
 * Base for data models saved as indented JSON with Newtonsoft.Json, with static helpers that
 * convert a model to and from strings and files. Serialization runs the BeforeSerialized and
 * AfterSerialized hooks around the conversion. Deserialization runs AfterDeserialized on the new
 * object, so subclasses can prepare or rebuild fields there.
 */
using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

namespace FennoDor.Core.AssetManagement
{
    public abstract class AssetDataModel
    {
        protected AssetDataModel()
        {
        }

        #region Properties
        public virtual long Version { set; get; }
        #endregion Properties


        #region Methods
        public virtual void Reset()
        {
        }
        /// <summary>
        /// A null model yields an empty string and skips both hooks.
        /// </summary>
        public static string SerializeData(AssetDataModel dataModel)
        {
            if (dataModel == null)
                return string.Empty;

            dataModel.BeforeSerialized();
            var serializationSettings = new JsonSerializerSettings
                                        {
                                                TypeNameHandling = TypeNameHandling.None
                                        };
            // TypeNameHandling.None writes no type names, so reading back builds exactly the
            // requested T, not any subclass that was saved.
            var jsonString = JsonConvert.SerializeObject(dataModel, Formatting.Indented, serializationSettings);
            dataModel.AfterSerialized();
            return jsonString;
        }
        /// <summary>
        /// A null model writes nothing and still reports true. Only IOException is turned into
        /// false; other exceptions reach the caller. An existing file is overwritten.
        /// </summary>
        public static bool SerializeDataToFile<T>(T dataModel, string filePath) where T : AssetDataModel
        {
            if (dataModel == null)
                return true;

            var jsonString = SerializeData(dataModel);


            try
            {
                using (var writer = new StreamWriter(filePath))
                {
                    writer.Write(jsonString);
                }
            }
            catch(IOException e)
            {
                Debug.LogException(e);
                return false;
            }

            return true;
        }
        public static T DeserializeFromJson<T>(string jsonData) where T : AssetDataModel
        {
            // Null or empty text gives null, and AfterDeserialized runs only when JSON.NET
            // produced an object.
            if (string.IsNullOrEmpty(jsonData))
                return null;

            var deserializationSettings = new JsonSerializerSettings
                                          {
                                                  TypeNameHandling = TypeNameHandling.None
                                          };

            var dataModel = JsonConvert.DeserializeObject<T>(jsonData, deserializationSettings);

            if (dataModel != null)
                dataModel.AfterDeserialized();

            return dataModel;
        }
        public static T DeserializeFromFile<T>(string filePath) where T : AssetDataModel
        {
            if (string.IsNullOrEmpty(filePath))
                return null;

            // Opening a missing file throws here; nothing in this method catches it.
            using (var reader = new StreamReader(filePath))
            {
                var jsonData = reader.ReadToEnd();
                return DeserializeFromJson<T>(jsonData);
            }
        }


        // Callback for drived class.
        protected virtual void BeforeSerialized()
        {
        }
        protected virtual void AfterSerialized()
        {
        }
        protected virtual void AfterDeserialized()
        {
        }
        #endregion Methods
    }
}
