/*
 * Drives DownloadManager the way a frame loop would. StartManager initialises the singleton and
 * hooks PumpDownloader onto each frame, tasks are queued with AddTask, and EngineHost frames run
 * until the tasks end. The tests cover the active-task cap and in-memory versus to-file downloads.
 * They also check that a recorded error hides cached bytes until ClearDownloadedDataCache, that
 * duplicates are ignored, that Uninit aborts queued work, and that byte counts are reported
 * mid-transfer. The files come from ServerFolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using FennoDor.Core.AssetManagement;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 2: downloads through DownloadManager, pumped each frame as the launcher does, from the
    /// asset server stand-in.
    /// </summary>
    public class DownloadsTests : EngineTest
    {
        /// <summary>
        /// The base constructor runs first and empties ServerFolder, so these two files are written
        /// fresh for each test.
        /// </summary>
        public DownloadsTests()
        {
            File.WriteAllText(Path.Combine(ServerFolder, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(ServerFolder, "b.txt"), "beta");
        }

        [Fact]
        public void TasksPastTheCapWaitAndEachEndsWithItsResult()
        {
            using (var server = new StaticFileServer(ServerFolder))
            {
                server.Start();
                var manager = StartManager();
                // With a cap of 1 the three tasks must run one at a time; maxActive records the
                // highest number seen downloading in any frame to prove it.
                manager.MaxNumActiveTasks = 1;
                // The www task passes no target path and false, and its bytes are read back from
                // the manager; file passes a target path and true, and its bytes are read from
                // that file; none.txt is absent from ServerFolder.
                var www = new AssetDownloadTask(server.Url + "/a.txt", null, false);
                var file = new AssetDownloadTask(server.Url + "/b.txt", Path.Combine(Persistent, "b.txt"), true);
                var missing = new AssetDownloadTask(server.Url + "/none.txt", Path.Combine(Persistent, "none.txt"), true);
                var tasks = new[] { www, file, missing };
                foreach (var task in tasks)
                    manager.AddTask(task);
                var maxActive = 0;
                // Subscribed after PumpDownloader, so multicast order makes it count states as
                // they stand after the manager has pumped that frame.
                EngineHost.FrameUpdate += () => maxActive = Math.Max(maxActive, tasks.Count(t => t.TaskState == DownloadTaskStates.Downloading));

                // After one frame only the first queued task has left Idle, while the other two
                // wait behind the cap.
                EngineHost.RunFrame();
                Assert.NotEqual(DownloadTaskStates.Idle, www.TaskState);
                Assert.Equal(DownloadTaskStates.Idle, file.TaskState);
                Assert.Equal(DownloadTaskStates.Idle, missing.TaskState);

                // RunUntil's false result fails the assert if any task is still unfinished when
                // the time limit runs out.
                Assert.True(EngineHost.RunUntil(() => tasks.All(t => t.IsDone()), 20f));
                Assert.Equal(1, maxActive);
                Assert.Equal(DownloadTaskStates.Succeeded, www.TaskState);
                Assert.Equal("alpha", Encoding.UTF8.GetString(manager.GetDownloadedAssetData(www.SourceURI, out var error)));
                Assert.Null(error);
                Assert.Equal(DownloadTaskStates.Succeeded, file.TaskState);
                Assert.Equal("beta", File.ReadAllText(file.TargetURI));
                Assert.Equal(DownloadTaskStates.Failed, missing.TaskState);
                Assert.Null(manager.GetDownloadedAssetData(missing.SourceURI, out error));
                // A failed download still leaves an entry: null data and an error text that holds
                // the HTTP status.
                Assert.Contains("404", error);
            }
        }

        [Fact]
        public void RecordedErrorHidesCachedDataAndIsClearedFirst()
        {
            File.WriteAllText(Path.Combine(ServerFolder, "c.txt"), "gamma");
            using (var server = new StaticFileServer(ServerFolder))
            {
                server.Start();
                var manager = StartManager();
                var uri = server.Url + "/c.txt";
                // The first download caches "gamma"; deleting the file then makes a second
                // download of the same URI fail with 404.
                Assert.Equal(DownloadTaskStates.Succeeded, Download(manager, uri));
                File.Delete(Path.Combine(ServerFolder, "c.txt"));
                Assert.Equal(DownloadTaskStates.Failed, Download(manager, uri));

                // The recorded error takes precedence, so the earlier bytes are not returned while
                // it stands.
                Assert.Null(manager.GetDownloadedAssetData(uri, out var error));
                Assert.StartsWith("404", error);
                // The first clear removes only the error and exposes the cached bytes; the second
                // clear removes the bytes, after which both data and error are null.
                manager.ClearDownloadedDataCache(uri);
                Assert.Equal("gamma", Encoding.UTF8.GetString(manager.GetDownloadedAssetData(uri, out error)));
                Assert.Null(error);
                manager.ClearDownloadedDataCache(uri);
                Assert.Null(manager.GetDownloadedAssetData(uri, out error));
                Assert.Null(error);
            }
        }

        [Fact]
        public void DuplicatesAreIgnoredAndUninitAbortsATaskThatCouldNotStart()
        {
            var manager = StartManager();
            // An empty URI keeps the task from starting, so it is still Idle after two frames and
            // waits in the queue.
            var task = new AssetDownloadTask(string.Empty, null, true);
            var messages = "";
            EventHandler onFinished = (sender, args) => messages += ((AssetDownloadTask.TaskEventArgs)args).ErrorMessage + ";";
            task.TaskFinishedEvent += onFinished;
            // The handler and the task are each added twice; the single "Aborted;" expected below
            // shows both duplicates were ignored.
            task.TaskFinishedEvent += onFinished;
            manager.AddTask(task);
            manager.AddTask(task);

            EngineHost.RunFrames(2);
            Assert.Equal(DownloadTaskStates.Idle, task.TaskState);
            // Uninit aborts the waiting task, raises its finished event with the "Aborted"
            // message, and clears the singleton, so GetInstance returns null.
            DownloadManager.Uninit();

            Assert.Equal(DownloadTaskStates.Aborted, task.TaskState);
            Assert.Equal("Aborted;", messages);
            Assert.Null(DownloadManager.GetInstance());
        }

        [Fact]
        public void AWwwDownloadReportsItsBytesWhileTheServerHoldsTheRest()
        {
            using (var server = new StallingServer())
            {
                server.Start();
                var task = new AssetDownloadTask(server.Url + "/slow.txt", null, false);
                StartManager().AddTask(task);

                // The server sends 5 of its 10 declared bytes and then waits, so the task must
                // report 5 bytes while it is still Downloading.
                Assert.True(EngineHost.RunUntil(() => task.BytesDownloaded == 5, 5f));
                Assert.Equal(DownloadTaskStates.Downloading, task.TaskState);
                // Releasing lets Handle return at once instead of waiting out its 10-second
                // timeout when the server is disposed.
                server.Release.Set();
            }
        }

        /// <summary>Sends the first 5 of 10 bytes, then holds the rest until released.</summary>
        private sealed class StallingServer : LocalServer
        {
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim();

            protected override void Handle(HttpListenerContext context)
            {
                // Declaring 10 bytes but writing 5 keeps the response unfinished, so the client
                // sees a partial body.
                context.Response.ContentLength64 = 10;
                context.Response.OutputStream.Write(new byte[5], 0, 5);
                // Flush pushes the first 5 bytes to the client before the handler blocks.
                context.Response.OutputStream.Flush();
                Release.Wait(TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// Each call re-initialises the singleton and hooks its pump onto the frame event;
        /// EngineTest.Dispose calls Uninit and resets EngineHost between tests.
        /// </summary>
        private static DownloadManager StartManager()
        {
            DownloadManager.Init();
            var manager = DownloadManager.GetInstance();
            EngineHost.FrameUpdate += manager.PumpDownloader;
            return manager;
        }

        /// <summary>
        /// Runs one in-memory download to its end and returns its final state; a task still
        /// unfinished after 20 seconds fails the assert.
        /// </summary>
        private static DownloadTaskStates Download(DownloadManager manager, string uri)
        {
            var task = new AssetDownloadTask(uri, null, false);
            manager.AddTask(task);
            Assert.True(EngineHost.RunUntil(task.IsDone, 20f));
            return task.TaskState;
        }
    }
}
