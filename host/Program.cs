// The start of the game outside Unity: registers the build's scene list (DESIGN.md), loads scene 0 or the scene
// named as argument, then reads stdin: a KeyCode name holds that key down for one frame, "wait N" lets N frames
// pass. At the end of input it runs two more seconds (120 frames) and exits; Application.Quit ends it at once.
// A resident "A+B" is one GameObject holding both components ("Camera+..." is the scene's main camera), where the
// code shows them on one object (e.g. Camera.main.GetComponent<StageReferences>(), LaunchGameController.cs:44).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Each string is one GameObject, and '+' joins the components it carries. Passing this array
    /// to the params parameter hands over the array itself, so all eight Level0N scenes share this
    /// one instance.
    /// </summary>
    private static readonly string[] Stage =
    {
        "Camera+CameraController+StageReferences+PhotonManager", "StageController", "InGameGUI", "CameraTargetController",
        "AudioPlayer", "MasterAudioBank", "ItemSceneManager", "DialogBox", "StageClearEvent", "OnBossDeadEvent", "ActionListManager"
    };

    /// <summary>
    /// Versus_Level0N scenes get this shorter set, which leaves out the audio, item, dialog and
    /// event residents of Stage.
    /// </summary>
    private static readonly string[] Versus =
    {
        "Camera+CameraController+StageReferences+PhotonManager", "StageController", "InGameGUI_Versus", "ConfigEndVersusGUI",
        "CameraTargetController"
    };

    /// <summary>
    /// Pairs a scene name with its resident strings. RegisterScenes registers them in this list
    /// order.
    /// </summary>
    private static List<KeyValuePair<string, string[]>> SceneList()
    {
        var list = new List<KeyValuePair<string, string[]>>();
        // The local function captures list, so each call appends to the list that is returned.
        void Add(string name, params string[] residents) { list.Add(new KeyValuePair<string, string[]>(name, residents)); }
        Add("BetaAccess", "BetaAccessGUI", "BetaAccessController", "BetaData", "BetaSession", "BetaAnimatedProgress");
        Add("LaunchGameScene", "LaunchGameController+RefreshLocalizedStrings", "LaunchGameGUI", "GoogleAnalyticsHelper");
        Add("Splashes", "SplashesSceneController", "SplashesSceneGUI");
        Add("Opening", "OpeningController", "PlayAudioEvent_Intro", "AudioPlayerMenus", "ActionListManager");
        Add("TitleScreen", "TitleSceneController", "TitleSceneGUI", "TitleSceneCheckSaveDataGUI", "MainMenuGUI", "OptionsGUI",
            "ControlsGUI", "KeyboardConfigPage", "GenericJoystickConfigPage", "XInputConfigPage", "DualShockConfigPage",
            "RefreshLocalizedStrings", "AudioPlayerMenus", "PhotonManager");
        Add("CharacterSelect", "CharSelectController", "CharSelectGUI", "NetworkCharSelectOnRoom", "PlayerSelectionAudioList",
            "AudioPlayerMenus");
        Add("SaveGameScene", "SaveScreenController", "SaveScreenGUI");
        Add("LoadingAsync", "TempLoadAsync");
        Add("Loading", "LoadingLevel");
        Add("LevelSelectScreen", "LevelSelectController", "LevelSelectGUI", "AudioPlayerMenus");
        Add("LevelTransitionScreen", "LevelTransitionController", "LevelTransitionGUI");
        Add("ComboShopScene", "ComboShopController", "ComboShopGUI", "NetworkComboShop", "AudioPlayerMenus");
        Add("OnlineLobby", "LobbyGUI", "LobbyController", "CreateRoomGUI", "RoomListGUI", "RoomInfoGUI", "InsertPasswordGUI",
            "SearchGUI", "PopupGUI", "NetworkEventManager+PhotonManager");
        Add("Gallery", "GalleryController", "GalleryGUI", "GalleryGridContainer", "GalleryOverlayGUI", "AudioPlayerMenus");
        Add("Credits", "CreditsController", "CreditsGUI", "CreditsMask", "AudioPlayerMenus");
        Add("EndGameOver", "GameOverAnimation", "AudioPlayerMenus");
        Add("Quarto_Final_Jogo", "AnimationControlQuarto3D");
        Add("Ending", "FinalSceneController", "AudioPlayerMenus");
        // Builds the names by concatenation: i = 3 gives "Level03". The "0" is fixed, so the
        // pattern only holds for single-digit i.
        for (int i = 1; i <= 8; i++) Add("Level0" + i, Stage);
        for (int i = 1; i <= 8; i++) Add("Versus_Level0" + i, Versus);
        Add("InitTest", "InitTest", "Life");
        Add("DialogsTest", "DialogsTestSceneController", "DialogBox");
        Add("UITest", "UITest", "StageController");
        return list;
    }

    /// <summary>Registers the build's scene list with the engine (the tests use it too).</summary>
    public static void RegisterScenes()
    {
        // component classes of the Game assembly by simple name (a class outside any namespace wins)
        var classes = new Dictionary<string, Type>();
        Type[] all;
        // GetTypes throws ReflectionTypeLoadException when some types cannot be loaded. Its Types
        // array then holds the loaded types and nulls for the rest, so the nulls are filtered out.
        try { all = typeof(MonoBehaviour).Assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, t => t != null); }
        // Abstract types are skipped because they cannot be added as components. For two classes
        // with the same simple name, the first one seen is kept unless a later one has no
        // namespace, which replaces it.
        foreach (Type t in all)
            if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (!classes.ContainsKey(t.Name) || t.Namespace == null))
                classes[t.Name] = t;

        foreach (var scene in SceneList())
        {
            var objects = new List<Type[]>();
            foreach (string resident in scene.Value)
            {
                var group = new List<Type>();
                foreach (string name in resident.Split('+'))
                {
                    // A name that is missing is only logged, so one typo leaves that component off
                    // the object without stopping the scene.
                    if (classes.TryGetValue(name, out Type t)) group.Add(t);
                    else Console.WriteLine("[host] " + scene.Key + ": resident " + name + " is not in the build; skipped");
                }
                // A resident whose names all failed adds no object at all. A partly found group
                // keeps the components that were found.
                if (group.Count > 0) objects.Add(group.ToArray());
            }
            // The scene is registered even when no resident resolved, in which case it gets an
            // empty object list.
            EngineHost.RegisterSceneObjects(scene.Key, objects.ToArray());
        }
    }

    public static int Main(string[] args)
    {
        RegisterScenes();
        // A first argument is taken as a scene name. A failed load ends the program with exit code
        // 1 before any frame runs.
        bool loaded = args.Length > 0 ? EngineHost.LoadScene(args[0]) : EngineHost.LoadScene(0);
        if (!loaded) return 1;

        // Only piped or file input is read. An interactive console goes straight to the final 120
        // frames.
        if (Console.IsInputRedirected)
        {
            string line;
            // QuitRequested is checked before each ReadLine, so once a quit is requested the
            // remaining input lines are not read.
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with '#' let input scripts hold spacing and
                // notes.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("wait "))
                {
                    // "wait 30" leaves "30" after the five-character prefix, and RunFrames(30) is
                    // called.
                    if (int.TryParse(line.Substring(5).Trim(), out int n)) EngineHost.RunFrames(n);
                    else Console.WriteLine("[host] not a frame count: " + line);
                }
                else if (Enum.TryParse(line, true, out KeyCode key))
                {
                    // The key is held before the single frame runs, so each key line presses that
                    // key for exactly one frame.
                    EngineHost.HoldKeyForNextFrame(key);
                    EngineHost.RunFrame();
                }
                else Console.WriteLine("[host] not a key name: " + line);
            }
        }
        // This runs after both end of input and a quit request; the message below tells which of
        // the two happened.
        EngineHost.RunFrames(120);
        Console.WriteLine(EngineHost.QuitRequested ? "[host] quit" : "[host] end of input");
        // Both endings return 0. Only a failed scene load returns 1.
        return 0;
    }
}
