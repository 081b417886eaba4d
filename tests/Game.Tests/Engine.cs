using System.Collections.Generic;
using System.IO;
using System.Reflection;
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

    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    private static FieldInfo Field(object target, string field)
    {
        System.Type t = target as System.Type ?? target.GetType();
        while (t.GetField(field, Any) == null) t = t.BaseType;
        return t.GetField(field, Any);
    }

    /// <summary>Sets a field of any access, declared on the object's type or a base; a Type as target sets a static one.</summary>
    public static void Set(object target, string field, object value) { Field(target, field).SetValue(target is System.Type ? null : target, value); }

    /// <summary>Reads a field as Set finds it.</summary>
    public static T Get<T>(object target, string field) { return (T)Field(target, field).GetValue(target is System.Type ? null : target); }

    /// <summary>A new platform in PlatformEnvironment (it builds one once per process), as a new start of the game makes it.</summary>
    public static void NewPlatform() { Set(typeof(PlatformEnvironment), "s_impl", Platform.WinSteamPlatform.Create()); }

    /// <summary>The roster with characters 1..count as its children: on the Resources prefab PlayableCharacterList
    /// loads (made an asset) when asset, else on a kept object as the boot leaves it.</summary>
    public static PlayableCharacterList Roster(int count, bool asset = false)
    {
        GameObject go = asset ? Resources.Load<GameObject>("PlayableCharacters/PlayableCharacters") : new GameObject("PlayableCharacters");
        PlayableCharacterList list = go.AddComponent<PlayableCharacterList>();
        list.charList = new List<PlayableCharacter>();
        for (int id = 1; id <= count; id++)
        {
            PlayableCharacter pc = new GameObject("Hero" + id).AddComponent<PlayableCharacter>();
            pc.transform.parent = go.transform;
            pc.characterID = id;
            list.charList.Add(pc);
        }
        if (asset) EngineHost.MakeAsset(go); else Object.DontDestroyOnLoad(go);
        return list;
    }

    /// <summary>The fighter prefab at a Resources path (a blank placeholder) with its controller, input and network player.</summary>
    public static GameObject FighterPrefab(string path)
    {
        GameObject fighter = Resources.Load<GameObject>(path);
        if (fighter.GetComponent<NormalPlayerController>() == null)
        {
            fighter.AddComponent<NormalPlayerController>().input_playerInput = fighter.AddComponent<PlayerInput>();
            fighter.AddComponent<NetworkPlayer>();
        }
        return fighter;
    }

    /// <summary>A button as a scene wires it: a click dispatches method on target.</summary>
    public static GUIButtonDispatcher Button(Component target, string method)
    {
        var go = new GameObject(method);
        go.AddComponent<BoxCollider>();
        var item = go.AddComponent<tk2dUIItem>();
        item.sendMessageTarget = go; item.SendMessageOnClickMethodName = "OnBtnClick";
        var b = go.AddComponent<GUIButtonDispatcher>();
        b.target = target.gameObject; b.onClickMethod = method; b.selectorElement = new GameObject("sel");
        return b;
    }

    /// <summary>The four player slots a session holds, all free.</summary>
    public static PlayerSlot[] Slots()
    {
        PlayerSlot[] slots = new PlayerSlot[GameState.kMaxPlayerSlots];
        for (int i = 0; i < GameState.kMaxPlayerSlots; i++) slots[i] = new PlayerSlot(i, true);
        return slots;
    }
}
