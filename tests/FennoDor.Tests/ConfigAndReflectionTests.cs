/*
 * Tests for the XML config serializer, AutoFind and AutoBind field filling in ReflectionUtility,
 * GUID string checks, and TimeProfiler. The config tests write files under Data and read them
 * back, with or without a root element override. The reflection tests build a GameObject tree with
 * Child. They check which marked fields each call fills, which fields it keeps, and what it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using FennoDor.Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 18: Config and reflection (ConfigXmlSerializer, ReflectionUtility, TimeProfiler,
    /// StringExtensions).
    /// </summary>
    public class ConfigAndReflectionTests : EngineTest
    {
        /// <summary>
        /// Public fields and an implicit parameterless constructor, as XmlSerializer needs.
        /// Channels starts non-null so that the collection initializer in the test can add to it.
        /// </summary>
        public class GameConfig
        {
            public string Server;
            public int Port;
            public List<string> Channels = new List<string>();
        }

        /// <summary>
        /// Header and Icon carry both attributes, Title only AutoFind and Unmarked neither, so each
        /// call's reach shows field by field.
        /// </summary>
        public class Panel : MonoBehaviour
        {
            [AutoFind, AutoBind]
            public GameObject Header;
            [AutoFind]
            public Text Title;
            [AutoFind, AutoBind]
            public Image Icon;
            public Text Unmarked;
        }

        public class Badge : MonoBehaviour
        {
            [AutoFind]
            public Text Title;
            [AutoBind]
            public Image Icon;
        }

        [Fact]
        public void ConfigIsWrittenReadBackAndDoctypeIsRefused()
        {
            string path = Path.Combine(Data, "config.xml");
            ConfigXmlSerializer.SerializeToFile(path, new GameConfig { Server = "127.0.0.1", Port = 8080, Channels = { "a", "b" } });
            var config = (GameConfig)ConfigXmlSerializer.DeserializeFromFile(path, typeof(GameConfig));

            Assert.Equal("127.0.0.1", config.Server);
            Assert.Equal(8080, config.Port);
            Assert.Equal(new[] { "a", "b" }, config.Channels);

            // An inline DTD declaring an entity. The expected XmlException, wrapped in
            // InvalidOperationException, shows that reading stops at the DOCTYPE.
            string doctype = "<!DOCTYPE GameConfig [<!ENTITY e \"x\">]><GameConfig><Server>&e;</Server></GameConfig>";
            var refused = Assert.Throws<InvalidOperationException>(() => ConfigXmlSerializer.DeserializeFromString(doctype, typeof(GameConfig)));
            Assert.IsType<XmlException>(refused.InnerException);
        }

        [Fact]
        public void RootOverrideRoundTripsAndMissingInputGivesNull()
        {
            string path = Path.Combine(Data, "root.xml");
            // The same override must be passed again when reading back, because the file's root is
            // Settings, not GameConfig.
            var root = new XmlRootAttribute("Settings");
            ConfigXmlSerializer.SerializeToFile(path, new GameConfig { Port = 7 }, root, null);

            Assert.Contains("<Settings", File.ReadAllText(path));
            Assert.Equal(7, ((GameConfig)ConfigXmlSerializer.DeserializeFromFile(path, typeof(GameConfig), root, null)).Port);
            string console = CaptureConsole(() =>
            {
                // A missing file and an empty string each give null and a log line instead of
                // throwing.
                Assert.Null(ConfigXmlSerializer.DeserializeFromFile(Path.Combine(Data, "none.xml"), typeof(GameConfig), null, null));
                Assert.Null(ConfigXmlSerializer.DeserializeFromString("", typeof(GameConfig)));
            });
            Assert.Contains("File not found", console);
            Assert.Contains("Xml string is empty", console);
        }

        [Fact]
        public void AutoFindAndAutoBindFillMarkedFieldsFromNamedChildren()
        {
            var root = new GameObject("Panel");
            var panel = root.AddComponent<Panel>();
            var header = Child(root, "Header");
            var title = Child(header, "Title").AddComponent<Text>();
            Child(root, "Icon");
            Child(root, "Unmarked").AddComponent<Text>();

            // Returns false because the Icon child has no Image to find. Header, and Title nested
            // under Header, are still filled, so the search reaches grandchildren. Unmarked stays
            // null.
            Assert.False(ReflectionUtility.AutoFindObject(panel));
            Assert.Same(header, panel.Header);
            Assert.Same(title.GetComponent<Text>(), panel.Title);
            Assert.Null(panel.Icon);
            Assert.Null(panel.Unmarked);

            // AutoBind keeps a field that is already set. It adds an Image to the Icon child
            // (index 1, after Header) to fill Icon.
            var kept = new GameObject("Other");
            panel.Header = kept;
            Assert.True(ReflectionUtility.AutoBindObject(panel));
            Assert.Same(kept, panel.Header);
            Assert.NotNull(panel.Icon);
            Assert.Same(panel.Icon, root.transform.GetChild(1).GetComponent<Image>());

            // A destroyed object counts as empty, so AutoFind sets Header back to the child. It
            // now returns true because Icon is filled.
            UnityEngine.Object.Destroy(kept);
            Assert.True(ReflectionUtility.AutoFindObject(panel));
            Assert.Same(header, panel.Header);
        }

        [Fact]
        public void AutoBindFillsTheFieldsMarkedAutoBindAndNotThoseMarkedAutoFind()
        {
            var root = new GameObject("Badge");
            var badge = root.AddComponent<Badge>();
            Child(root, "Title").AddComponent<Text>();
            var icon = Child(root, "Icon");

            // AutoBind skips Title, which is marked only AutoFind, even though a matching Text
            // exists.
            Assert.True(ReflectionUtility.AutoBindObject(badge));
            Assert.Null(badge.Title);
            Assert.Same(icon.GetComponent<Image>(), badge.Icon);
        }

        [Fact]
        public void GuidsAreRecognisedAndProfilerTimesByName()
        {
            Assert.True(StringExtensions.GetGUID().IsGUID());
            Assert.True(StringExtensions.EmptyGUID.IsGUID());
            // Braces, colon separators and mixed case are accepted. A missing group, or a letter
            // that is not hex, is rejected.
            Assert.True("{0A1B2C3D:4E5F:6a7b:8c9d:0e1f2a3b4c5d}".IsGUID());
            Assert.False("0A1B2C3D-4E5F-6a7b-0e1f2a3b4c5d".IsGUID());
            Assert.False("0A1B2C3D-4E5F-6a7b-8c9d-0e1f2a3b4c5g".IsGUID());

            var profiler = new TimeProfiler();
            profiler.StartProfiling("load");
            // Starting a name that is already running throws.
            Assert.Throws<ArgumentException>(() => profiler.StartProfiling("load"));
            System.Threading.Thread.Sleep(20);
            // Stopping returns seconds, so a 20 ms sleep falls between 0.015 and 5.0.
            Assert.InRange(profiler.StopProfiling("load"), 0.015, 5.0);
            // A second stop of the same name returns 0.
            Assert.Equal(0, profiler.StopProfiling("load"));
            // The empty name can be started, and stopping it returns 0.
            profiler.StartProfiling("");
            Assert.Equal(0, profiler.StopProfiling(""));
        }
    }
}
