// Test helpers: each test starts the game from the title, as the host does, with a fresh data folder and the
// server stand-in on loopback.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    static string url;

    // Starts the server once per run and the game from its title scene; returns the data folder.
    public static string Start(string dataDir = null)
    {
        // The server starts once per process; later starts reuse its url and only reset its state.
        if (url == null) url = GameServerHost.Start(0, null);
        GameServerHost.System.Reset();
        if (dataDir == null)
        {
            dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            // A local copy is captured so the exit handler deletes this folder; an IOException
            // there is ignored.
            var made = dataDir;
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(made, true); } catch (IOException) { } };
        }
        // Logging stays quiet unless GAME_TEST_LOG is set.
        Debug.Quiet = Environment.GetEnvironmentVariable("GAME_TEST_LOG") == null;
        HostGame.Boot(url, dataDir);
        return dataDir;
    }

    public static bool RunUntil(Func<bool> condition, float seconds = 20f) { return Engine.RunUntil(condition, seconds); }
    public static bool SceneIs(string name) { return Engine.ActiveScene == name; }
    public static GameObject Find(string name) { return HostGame.FindActive(name); }
    public static void Tap(float x, float y) { Input.Tap(new Vector2(x, y)); Engine.Run(0.2f); }
    public static void Click(string name)
    {
        var go = Find(name);
        Assert.True(go != null, "no active " + name);
        Assert.True(go.GetComponent<UnityEngine.UI.Button>().Click(), name + " did not click");
        Engine.Run(0.2f);
    }
    public static string Texts() { return HostGame.Look(); }
}
