using System;
using System.IO;
using System.Linq;
using Stubs.Servers;
using UnityEngine;

/// <summary>
/// The host's part of a run, which the engine does in a game: starts the asset server stand-in
/// over the sample assets, creates the root GameObject with the game's launcher, runs engine
/// frames until the launcher has finished or failed, and prints what happened.
/// Usage: dotnet run --project example [persistentFolder] [streamingAssetsFolder]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var assets = Path.Combine(AppContext.BaseDirectory, "assets");
        var persistent = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "fennodor-example-" + Guid.NewGuid().ToString("N")));
        Directory.CreateDirectory(persistent);
        Application.persistentDataPath = persistent;
        Application.streamingAssetsPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(assets, "streaming"));
        Application.dataPath = assets;

        using (var server = new StaticFileServer(Path.Combine(assets, "server")))
        {
            server.Start();
            Console.WriteLine("Asset server stand-in at " + server.Url);

            var root = new GameObject("Launcher");
            var launcher = root.AddComponent<GameLauncher>();
            launcher.AssetServerUrl = server.Url;
            launcher.AssetVersion = "0001";
            launcher.ClientVersion = "3";
            EngineHost.RunUntil(() => launcher.IsFinished || launcher.IsFailed, 60f);

            Console.WriteLine();
            Console.WriteLine("Launcher: " + (launcher.IsFinished ? "finished" : launcher.IsFailed ? "failed" : "timed out") + " - " + launcher.StateText);
            Console.WriteLine("Persistent folder " + persistent + ":");
            foreach (var file in Directory.GetFiles(persistent, "*", SearchOption.AllDirectories).OrderBy(f => f))
                Console.WriteLine("  " + Path.GetRelativePath(persistent, file) + " (" + new FileInfo(file).Length + " bytes)");

            EngineHost.Quit();
            UnityEngine.Object.Destroy(root);
            return launcher.IsFinished ? 0 : 1;
        }
    }
}
