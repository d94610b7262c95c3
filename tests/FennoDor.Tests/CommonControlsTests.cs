/*
 * Tests for the common UI controls: NumberControl clamping and callbacks, the shared handler of
 * PointClickHandler, change reports from InteractableChangedFunc, and RemoteImage downloads with
 * caching. The RemoteImage tests serve files from ServerFolder through a local StaticFileServer.
 * Their PNG bytes are built in memory by Png and WriteChunk. Tests pump EngineHost frames until a
 * sprite or a log line appears.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using FennoDor.Core.GameUI.CommonControl;
using Stubs.Servers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 11: Common controls (NumberControl, PointClickHandler, InteractableChangedFunc,
    /// RemoteImage).
    /// </summary>
    public class CommonControlsTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so clearing here stops one test's cached
        /// sprites from answering another test's loads.
        /// </summary>
        public CommonControlsTests()
        {
            RemoteImage.ClearCache();
        }

        [Fact]
        public void NumberControlStopsAtItsBoundsAndTurnsTextThatIsNoNumberIntoMiniValue()
        {
            // Empty text becomes "1" when the control wakes, and the maximum is 3.
            var control = NewNumberControl(string.Empty, 3);
            var input = control.InputField;
            var add = control.AddButton;
            var minus = control.MinusButton;
            var values = new List<int>();
            control.OnValueChanged = values.Add;
            Assert.Equal("1", input.text);

            // Four adds from 1 report 2 and 3, and the two clicks at the maximum change and report
            // nothing. Three minuses report 2 and 1, then stop. Typing "abc" resets the text to
            // "1" and reports 1, and "2" reports 2. That gives the list checked below.
            for (int i = 0; i < 4; i++)
                add.onClick.Invoke();
            Assert.Equal("3", input.text);
            for (int i = 0; i < 3; i++)
                minus.onClick.Invoke();
            Assert.Equal("1", input.text);
            input.text = "abc";
            Assert.Equal("1", input.text);
            input.text = "2";
            Assert.Equal(new[] { 2, 3, 2, 1, 1, 2 }, values);

            // Waking a control whose field and buttons are not set logs this message.
            var log = CaptureConsole(() => new GameObject("Bare").AddComponent<NumberControl>());
            Assert.Contains("InputField,AddButton,MinusButton must be set", log);
        }

        [Fact]
        public void SetValueThatLeavesTheTextAsItIsDoesNotSwallowTheNextEdit()
        {
            var control = NewNumberControl("0", int.MaxValue);
            var input = control.InputField;
            var values = new List<int>();
            control.OnValueChanged = values.Add;

            input.text = "4";
            // SetValue changes the text without calling OnValueChanged, so only 4 and the later
            // reset to 1 are reported. The second SetValue(2) leaves the text unchanged, and the
            // test checks that the following edit "xyz" is still reset and reported.
            control.SetValue(2);
            control.SetValue(2);
            input.text = "xyz";
            Assert.Equal("1", input.text);
            Assert.Equal(new[] { 4, 1 }, values);
        }

        [Fact]
        public void PointClickHandlerIgnoresTheReleaseThatEndsADragAndHandlersAddUp()
        {
            var card = new GameObject("Card");
            var selected = new GameObject("Selected");
            var first = new List<GameObject>();
            var second = 0;
            Action<GameObject> onFirst = first.Add;
            // Both AddHandler calls share one PointClickHandler on the card, which Assert.Single
            // checks. onFirst is kept in a variable because RemoveHandler must be given the same
            // delegate.
            PointClickHandler.AddHandler(card, onFirst);
            PointClickHandler.AddHandler(card, _ => second++);
            var handler = Assert.Single(card.GetComponentsInChildren<PointClickHandler>());

            // A click with dragging set is ignored. The next click calls each handler with the
            // card, not with the event's selected object.
            handler.OnPointerClick(new PointerEventData(EventSystem.current) { dragging = true, selectedObject = selected });
            Assert.Empty(first);
            handler.OnPointerClick(new PointerEventData(EventSystem.current) { selectedObject = selected });
            Assert.Equal(new[] { card }, first);
            Assert.Equal(1, second);

            PointClickHandler.RemoveHandler(card, onFirst);
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Single(first);
            Assert.Equal(2, second);
            // ClearHandler drops every handler, so the last click changes nothing.
            PointClickHandler.ClearHandler(card);
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal(2, second);

            var log = CaptureConsole(() =>
            {
                // A null GameObject and a GameObject without a handler are each logged without
                // throwing.
                PointClickHandler.AddHandler(null, onFirst);
                PointClickHandler.RemoveHandler(selected, onFirst);
            });
            Assert.Contains("AddHandler:gameObject is null", log);
            Assert.Contains("there is no handler on this gameObject:Selected", log);
        }

        [Fact]
        public void InteractableChangedFuncCallsBackOnlyOnAChange()
        {
            var go = new GameObject("Buy");
            var button = go.AddComponent<Button>();
            button.interactable = false;
            var watcher = go.AddComponent<Watcher>();
            // The button is non-interactable from the start, and two frames report nothing, so the
            // starting state does not count as a change.
            EngineHost.RunFrames(2);
            Assert.Empty(watcher.Changes);

            button.interactable = true;
            // Each change is reported once however many frames follow, and it is seen within one
            // frame.
            EngineHost.RunFrames(3);
            button.interactable = false;
            EngineHost.RunFrame();
            Assert.Equal(new[] { true, false }, watcher.Changes);
        }

        [Fact]
        public void RemoteImageLoadsAPngIntoASpriteAndASecondLoadComesFromTheCache()
        {
            // Png(3, 2) puts a 3 by 2 image into the folder the server serves.
            File.WriteAllBytes(Path.Combine(ServerFolder, "face.png"), Png(3, 2));
            Sprite sprite;
            string formatter;
            using (var server = new StaticFileServer(ServerFolder))
            {
                server.Start();
                formatter = server.Url + "/{0}";
                var first = NewImage(formatter);
                first.LoadImage("face.png");
                Assert.True(EngineHost.RunUntil(() => first.GetComponent<Image>().sprite != null));
                sprite = first.GetComponent<Image>().sprite;
            }

            // The server has been disposed, so this sprite can only come from the cache. The cache
            // logs the hit and returns the same Sprite object.
            var second = NewImage(formatter);
            var log = CaptureConsole(() => second.LoadImage("face.png"));
            Assert.Contains("already cache img:", log);
            Assert.Same(sprite, second.GetComponent<Image>().sprite);
        }

        [Fact]
        public void FailedLoadIsLoggedAndNotCachedSoTheNextLoadTriesAgain()
        {
            using (var server = new StaticFileServer(ServerFolder))
            {
                server.Start();
                var image = NewImage(server.Url + "/{0}");
                // Console output is redirected by hand rather than with CaptureConsole, because
                // RunUntil must poll the log while the load runs. The finally block restores it
                // even if the wait throws.
                var writer = new StringWriter();
                var console = Console.Out;
                Console.SetOut(writer);
                try
                {
                    image.LoadImage("late.png");
                    EngineHost.RunUntil(() => writer.ToString().Contains("load remote image complete"));
                }
                finally
                {
                    Console.SetOut(console);
                }

                // late.png does not exist yet, so the server answers 404 and no sprite is set.
                Assert.Contains("404", writer.ToString());
                Assert.Null(image.GetComponent<Image>().sprite);

                // Once the file exists, a new load succeeds, which shows that the failure was not
                // cached.
                File.WriteAllBytes(Path.Combine(ServerFolder, "late.png"), Png(1, 1));
                image.LoadImage("late.png");
                Assert.True(EngineHost.RunUntil(() => image.GetComponent<Image>().sprite != null));
            }
        }

        /// <summary>
        /// A NumberControl with its field and buttons, woken with the field's text and the maximum.
        /// </summary>
        private static NumberControl NewNumberControl(string text, int maxValue)
        {
            var root = new GameObject("Number");
            // The root stays inactive while the references are set, so the control wakes only at
            // SetActive(true), with all of them in place. Waking earlier would log the same error
            // as the bare control.
            root.SetActive(false);
            var control = root.AddComponent<NumberControl>();
            control.InputField = Child(root, "Input").AddComponent<InputField>();
            control.AddButton = Child(root, "Add").AddComponent<Button>();
            control.MinusButton = Child(root, "Minus").AddComponent<Button>();
            control.InputField.text = text;
            control.MaxValue = maxValue;
            root.SetActive(true);
            return control;
        }

        private static RemoteImage NewImage(string formatter)
        {
            var image = new GameObject("Avatar").AddComponent<RemoteImage>();
            image.RemoteUriFormatter = formatter;
            return image;
        }

        /// <summary>A valid grey PNG of that size.</summary>
        private static byte[] Png(int width, int height)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            // The header chunk data starts with width and height as big-endian 32-bit integers.
            // Only byte 8 is set after them; the rest stay zero.
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            WriteChunk(png, "IHDR", header);
            var pixels = new MemoryStream();
            // Pixel data is zlib-compressed zero bytes: one leading byte per row plus one byte per
            // pixel, so Png(3, 2) compresses 2 * (3 + 1) = 8 bytes. leaveOpen keeps pixels
            // readable after the zlib stream is disposed and flushed.
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                zlib.Write(new byte[height * (width + 1)]);
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            // Each chunk is written as the data length, then the type and data. A checksum
            // covering only the type and data follows.
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(body);
            // A bitwise CRC over the body. It starts from all ones, shifts right one bit at a
            // time, and is inverted when written.
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }

            // The length buffer is reused for the checksum.
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }

        /// <summary>
        /// Records each change that InteractableChangedFunc reports, in order.
        /// </summary>
        private sealed class Watcher : InteractableChangedFunc<Button>
        {
            public readonly List<bool> Changes = new List<bool>();

            protected override void OnInteractableChanged(bool interactable)
            {
                Changes.Add(interactable);
            }
        }
    }
}
