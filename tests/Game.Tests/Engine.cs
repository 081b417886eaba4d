using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Test helper: runs the game's scenes as the host does (its scene list, frames, keys), from a clean
// engine state, and keeps the Debug lines of the run.
public static class Engine
{
    private static bool s_registered;
    public static readonly List<string> Log = new List<string>();

    static Engine()
    {
        Debug.Logged += line => Log.Add(line);
    }

    /// <summary>Clears the engine, the run folder (save, PlayerPrefs) if asked, and the log.</summary>
    public static void Reset(bool clearRunFolder = false)
    {
        if (!s_registered) { Program.RegisterScenes(); s_registered = true; }
        EngineHost.Reset();
        if (clearRunFolder)
        {
            string run = Path.GetDirectoryName(Application.dataPath);
            foreach (string f in Directory.GetFiles(run, "*", SearchOption.AllDirectories)) File.Delete(f);
            PlayerPrefs.DeleteAll();
        }
        Log.Clear();
    }

    /// <summary>Resets the engine and loads a scene of the build's list.</summary>
    public static void Start(string scene, bool clearRunFolder = false)
    {
        Reset(clearRunFolder);
        EngineHost.LoadScene(scene);
    }

    public static void Frames(int n) { EngineHost.RunFrames(n); }

    /// <summary>Holds a key down for one frame.</summary>
    public static void Press(KeyCode key)
    {
        EngineHost.HoldKeyForNextFrame(key);
        EngineHost.RunFrame();
    }

    /// <summary>Runs frames until the named scene is loaded, at most maxFrames; true when it is.</summary>
    public static bool RunUntilScene(string scene, int maxFrames = 1200)
    {
        for (int i = 0; i < maxFrames && EngineHost.ActiveSceneName != scene; i++) EngineHost.RunFrame();
        return EngineHost.ActiveSceneName == scene;
    }

    public static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
}
