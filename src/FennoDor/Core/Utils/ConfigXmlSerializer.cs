/*
 * Reads and writes objects as XML with XmlSerializer for configuration tables. The file and
 * two-argument string overloads pass their work to the four-argument DeserializeFromString, which
 * parses through an XmlReader that refuses DTDs. In the checked paths, a missing file or an empty
 * string is logged to the Unity console and null is returned. Serializing goes the other way,
 * writing straight to a file.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using FennoDor.Core.Common;

namespace FennoDor.Core.Utils
{
    /// <summary>
    /// 配置表Xml 序列化
    /// </summary>
    public class ConfigXmlSerializer
    {
        /// <summary>
        /// No existence check is made here, so a missing path surfaces as the exception thrown by
        /// File.ReadAllText rather than a logged null.
        /// </summary>
        public static object DeserializeFromFile(string filePath, System.Type type)
        {
            return DeserializeFromString(File.ReadAllText(filePath), type);
        }

        public static object DeserializeFromFile(string filePath, System.Type type, XmlRootAttribute root, XmlAttributeOverrides overrides)
        {
            // Callers of this overload must handle a null result when the path does not exist.
            if (File.Exists(filePath))
            {
                return DeserializeFromString(File.ReadAllText(filePath), type, root, overrides);
            }
            UnityEngine.Debug.LogError("File not found");
            return null;
        }

        public static object DeserializeFromString(string xmlString, System.Type type)
        {
            return DeserializeFromString(xmlString, type, null, null);
        }

        public static object DeserializeFromString(string xmlString, System.Type type, XmlRootAttribute root, XmlAttributeOverrides overrides)
        {
            // Null and empty input both take the logging branch; a whitespace-only string is not
            // caught and reaches the parser.
            if (string.IsNullOrEmpty(xmlString) == false)
            {
                // Null overrides and root leave the type's own XML attributes in effect.
                XmlSerializer serializer = new XmlSerializer(type, overrides, null, root, string.Empty);

                UTF8Encoding encoding = new UTF8Encoding();
                // The string is re-encoded as UTF-8 bytes so the reader parses from a stream.
                MemoryStream memoryStream = new MemoryStream(encoding.GetBytes(xmlString));

                XmlReaderSettings settings = new XmlReaderSettings();
                // A DOCTYPE in the input makes the reader throw an XmlException instead of being
                // processed.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                XmlReader xmlReader = XmlReader.Create(memoryStream, settings);

                // The result is an object of the requested type that the caller must cast, and
                // malformed XML propagates as an exception.
                return serializer.Deserialize(xmlReader);
            }
            else
            {
                UnityEngine.Debug.LogError("Xml string is empty");
                return null;
            }
        }
        
        public static void SerializeToFile(string filePath, object obj)
        {
            SerializeToFile(filePath, obj, null, null);
        }

        public static void SerializeToFile(string filePath, object obj, XmlRootAttribute root, XmlAttributeOverrides overrides)
        {
            // The runtime type of obj drives the serializer, so a null obj throws here before any
            // file is opened.
            XmlSerializer serializer = new XmlSerializer(obj.GetType(), overrides, null, root, string.Empty);
            // Passing false overwrites any existing file. UTF8Encoding() writes the file without a
            // byte-order mark.
            // The writer is closed even when Serialize throws.
            using (StreamWriter textWriter = new StreamWriter(filePath, false, new UTF8Encoding()))
            {
                serializer.Serialize(textWriter, obj);
            }
        }
    }
}
