/*
 * Drives the menu scenes through the engine host. Each test boots a fresh run, loads a scene, and
 * fills in the objects that scene would hold (splash logos, button dispatchers, clips, option
 * rows, key labels) before stepping frames. Boot builds the roster and platform; Splashes and
 * Title fill their scenes; Keys feeds presses. The tests then check scene changes with
 * RunUntilScene, as well as session and pad state, saved preferences and bindings, and quit
 * requests. Title calls Boot unless passed false, so a test passing false relies on an earlier
 * Boot.
 */
using System.Collections.Generic;
using Platform;
using UnityEngine;
using Xunit;

// The menus: splashes, opening, the title screen with its main menu, options and controls panes. The scenes load
// from the host's list; what their scene files would hold (buttons and their dispatch names, splash objects, clips)
// is built here before the first frame.
public class MenuTests
{
    // A clean run: roster and platform as the game makes them (the platform object is DontDestroyOnLoad, so an
    // engine reset takes it), then the scene.
    internal static void Boot(bool clearRunFolder = true)
    {
        // Passing false keeps the run folder, so a save written earlier in the same test survives
        // the reset and can be read back.
        Engine.Reset(clearRunFolder);
        GalbeLor.Tools.Localization.LocalizationTool.InitWithLanguage(GalbeLor.Tools.Localization.Language.English);
        var roster = new GameObject("PlayableCharacters").AddComponent<PlayableCharacterList>();
        roster.charList = new List<PlayableCharacter>();
        // Builds four characters with IDs 1 to 4, so the third roster entry is named "HERO3",
        // which the opening test expects in its third name slot.
        for (int i = 1; i <= 4; i++)
        {
            var c = new GameObject("c" + i).AddComponent<PlayableCharacter>();
            c.characterID = i; c.charName_ENG = "HERO" + i; c.charName_PTB = "HEROI" + i;
            roster.charList.Add(c);
        }
        // Kept across scene loads so every scene finds the same roster.
        Object.DontDestroyOnLoad(roster.gameObject);
        Engine.NewPlatform();
        // This flag is static, so it is cleared here rather than left at whatever an earlier test
        // set.
        GUIState.IsAllInputBlocked = false;
    }

    // The Splashes scene with its four logos (the third a text) as its scene file holds them, going on to the opening;
    // load false fills a Splashes scene already loaded.
    internal static SplashesSceneGUI Splashes(bool load = true)
    {
        if (load) EngineHost.LoadScene("Splashes");
        var gui = Engine.Find<SplashesSceneGUI>();
        // This is the scene the splash controller moves to after its last logo.
        gui.controller.nextScene = "Opening";
        gui.splashes = new SplashesSceneGUI.Splash[4];
        for (int i = 0; i < 4; i++)
        {
            var go = new GameObject("splash" + i);
            // Index 2 is the text logo, so it gets a text mesh; the other three get sprites.
            if (i == 2) go.AddComponent<tk2dTextMesh>(); else go.AddComponent<tk2dSprite>();
            gui.splashes[i] = new SplashesSceneGUI.Splash { splash = go };
        }
        return gui;
    }

    /// <summary>
    /// Makes one dispatcher per method name, in the order given. That order is the menu's item
    /// order, which arrow presses walk through.
    /// </summary>
    static List<GUIButtonDispatcher> Items(Component target, params string[] methods)
    {
        var list = new List<GUIButtonDispatcher>();
        foreach (string m in methods) list.Add(Engine.Button(target, m));
        return list;
    }

    // The title screen's scene data: the clip, every menu's buttons, the options rows and the controls pane.
    internal static TitleSceneGUI Title(bool boot = true)
    {
        if (boot) Boot();
        EngineHost.LoadScene("TitleScreen");
        var gui = Engine.Find<TitleSceneGUI>();
        // Ten seconds of mono audio at 44100 Hz, which is 441000 samples.
        gui.bgm = AudioClip.Create("bgm", 44100 * 10, 1, 44100, false);
        var mm = Engine.Find<MainMenuGUI>();
        // The main menu order is Campaign, Versus, Options, Extras, Exit. From Campaign, Down
        // twice reaches Options, and Up twice reaches Extras by wrapping past Exit.
        mm.mainMenuItems = Items(mm, "OnCampaignPlayBtn", "OnVersusPlayBtn", "OnOptionsBtn", "OnExtrasBtn", "OnExitBtn");
        mm.campaignMenuItems = Items(mm, "OnLocalPlayBtn", "OnOnlinePlayBtn");
        mm.versusMenuItems = Items(mm, "OnLocalPlayBtn", "OnOnlinePlayBtn");
        mm.extrasMenuItems = Items(mm, "OnArtGalleryBtn", "OnCreditsBtn");
        mm.localPlayItems = Items(mm, "OnNewGameBtn", "OnContinueGameBtn", "OnStageSelectBtn");
        mm.onlinePlayItems = Items(mm, "OnCreateRoomBtn", "OnJoinRoomBtn", "OnQuickMatchBtn");
        mm.difficultyMenuItems = Items(mm, "OnDifficultyEasyBtn", "OnDifficultyNormalBtn", "OnDifficultyHardBtn", "OnDifficultyEliteBtn");
        mm.quitDialogItems = Items(mm, "OnConfirmQuitBtn", "OnCancelQuitBtn");
        mm.newGameDialogItems = Items(mm, "OnConfirmNewGameBtn", "OnCancelNewGameBtn");
        var opt = Engine.Find<OptionsGUI>();
        opt.optionsItems = new List<GUIMenuItem>();
        // Seven option rows are created, and only row 6 gets an action button, which opens the
        // controls pane through the main menu.
        for (int i = 0; i < 7; i++)
        {
            var row = new GameObject("row" + i).AddComponent<GUIMenuItem>();
            row.selectorElement = new GameObject("sel");
            if (i == 6) row.actionButton = Engine.Button(mm, "OnControlsBtn");
            opt.optionsItems.Add(row);
        }
        var controls = Engine.Find<ControlsGUI>();
        // The back button dispatches to the title GUI, not to the controls pane.
        controls.backBtn = Engine.Button(gui, "OnControlsBackBtn");
        controls.configureBtn = Engine.Button(controls, "OnConfigureBtn");
        var kbd = Engine.Find<KeyboardConfigPage>();
        // There are ten labels, one for each binding the remap test sets with its ten key presses.
        kbd.key = new tk2dTextMesh[10];
        for (int i = 0; i < 10; i++) kbd.key[i] = new GameObject("key" + i).AddComponent<tk2dTextMesh>();
        return gui;
    }

    internal static void Keys(params KeyCode[] keys)
    {
        // Stepping 20 frames after each press gives the menu time to react before the next key.
        foreach (KeyCode k in keys) { Engine.Press(k); Engine.Frames(20); }
    }

    [Fact]
    public void SplashesResetTheSessionAndPadsThenPlayTheLogosIntoTheNextScene()
    {
        Boot();
        var session = GameSession.Create(Engine.Slots());
        // The session outlives the scene load, so the test can see whether the splashes destroy
        // it.
        Object.DontDestroyOnLoad(session.gameObject);
        PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer(0);
        Splashes();
        Engine.Frames(1);
        // Unity's equality treats a destroyed object as null, so this checks that the session was
        // destroyed.
        Assert.True(session == null);
        Assert.Equal(-1, PlatformEnvironment.GetConnectedControllerList()[0].PlayerID);
        Assert.True(Engine.RunUntilScene("Opening", 600));
    }

    // After a first full run, the splashes reached again from the idle title are skipped, one press a logo.
    [Fact]
    public void ASecondVisitOfTheSplashesFromTheIdleTitleIsSkippedByAPress()
    {
        Boot();
        Splashes();
        Assert.True(Engine.RunUntilScene("Opening", 600));
        Title(false);
        // Waits up to 18 seconds at 60 frames per second, which is 1080 frames, for the idle title
        // to return to the splashes.
        Assert.True(Engine.RunUntilScene("Splashes", 60 * 18));
        // Each logo is held long enough that only key presses, not timers, can move the scene on.
        foreach (var splash in Splashes(false).splashes) splash.timeVisible = 600;
        // Presses at most ten times and stops as soon as the scene has changed.
        for (int i = 0; i < 10 && EngineHost.ActiveSceneName == "Splashes"; i++) Keys(KeyCode.Return);
        Assert.True(Engine.RunUntilScene("Opening", 120));
    }

    [Fact]
    public void OpeningGoesToTheTitleOnConfirm()
    {
        Boot();
        EngineHost.LoadScene("Opening");
        var op = Engine.Find<OpeningController>();
        // The four text meshes have to exist before the frames run, because the controller writes
        // the roster names into them.
        op.charNames = new[] { Text(), Text(), Text(), Text() };
        Engine.Frames(30);
        Assert.Equal("HERO3", op.charNames[2].text);
        Engine.Press(KeyCode.Return);
        Assert.True(Engine.RunUntilScene("TitleScreen", 60));
    }

    static tk2dTextMesh Text() { return new GameObject("t").AddComponent<tk2dTextMesh>(); }

    [Fact]
    public void AnIdleTitleGoesBackToTheSplashes()
    {
        Title();
        // The title does not leave within 12 seconds (720 frames) but does leave within the next 6
        // seconds. This places its idle timeout between 12 and 18 seconds.
        Assert.False(Engine.RunUntilScene("Splashes", 60 * 12));
        Assert.True(Engine.RunUntilScene("Splashes", 60 * 6));
    }

    [Theory]
    [InlineData("CharacterSelect", KeyCode.Return, KeyCode.Return, KeyCode.Return, KeyCode.Return)]
    [InlineData("CharacterSelect", KeyCode.DownArrow, KeyCode.Return, KeyCode.Return)]
    [InlineData("OnlineLobby", KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.Return)]
    [InlineData("OnlineLobby", KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return)]
    [InlineData("Gallery", KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Return, KeyCode.Return)]
    [InlineData("Credits", KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return)]
    public void EachMenuChoiceLoadsItsScene(string scene, params KeyCode[] keys)
    {
        Title();
        Engine.Frames(40);
        // The first Return gets past the title, so the keys in each row start on the main menu.
        Keys(KeyCode.Return);
        Keys(keys);
        Assert.True(Engine.RunUntilScene(scene, 120), string.Join("\n", Engine.Log));
        if (scene == "CharacterSelect") Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom); // local play runs in an offline room
    }

    // With continue data Campaign > Local offers Continue, and New Game first asks to overwrite it.
    [Theory]
    [InlineData("SaveGameScene", GameState.Game_Difficulty.IZZY, KeyCode.DownArrow, KeyCode.Return)]
    [InlineData("CharacterSelect", GameState.Game_Difficulty.HARD, KeyCode.Return, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return)]
    public void ContinueOrOverwriteTheSavedGame(string scene, GameState.Game_Difficulty difficulty, params KeyCode[] keys)
    {
        Title();
        // Saves a Level3 game at IZZY difficulty and enables it, so the local-play menu offers
        // Continue.
        var saved = PlatformEnvironment.GetAppOwnerSaveData().GetContinueData();
        saved.SetSelectedDifficulty(GameState.Game_Difficulty.IZZY);
        saved.SetCurStage(GameState.Level.Level3);
        saved.EnableData();
        Engine.Frames(40);
        // These three presses go past the title, into Campaign, and into Local.
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
        Keys(keys);
        Assert.True(Engine.RunUntilScene(scene, 120), string.Join("\n", Engine.Log));
        // The chosen difficulty is checked in two places: the live game state and the saved
        // continue data.
        Assert.Equal(difficulty, GameState.currentDifficulty);
        Assert.Equal(difficulty, PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SelectedDifficulty);
    }

    [Fact]
    public void ExitAsksBeforeQuitting()
    {
        Title();
        Engine.Frames(40);
        // From the main menu, the first Escape opens the quit dialog and the second closes it, so
        // no quit is requested yet.
        Keys(KeyCode.Return, KeyCode.Escape, KeyCode.Escape);
        Assert.False(EngineHost.QuitRequested);
        Keys(KeyCode.Escape, KeyCode.Return);
        Assert.True(EngineHost.QuitRequested);
    }

    static SaveData.Preferences Prefs() { return PlatformEnvironment.GetAppOwnerSaveData().GetPreferences(); }

    [Fact]
    public void OptionsChangedAreSavedOnBackAndReadBackFromTheSave()
    {
        Title();
        Engine.Frames(40);
        Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Keys(KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.RightArrow,
            KeyCode.DownArrow, KeyCode.LeftArrow);
        // The language is read after the option changes, so the value after reloading can be
        // compared against it.
        var language = Prefs().LanguageID;
        // Escape leaves the options screen, which saves them; the 60 frames let that finish.
        Keys(KeyCode.Escape);
        Engine.Frames(60);

        // This reset keeps the run folder, and the save is then reloaded for the app owner's
        // input.
        Boot(false);
        PlatformEnvironment.LoadSaveData(PlatformEnvironment.GetAppOwnerInput());
        Engine.Frames(10);
        Assert.Equal(0.9f, Prefs().VolumeBGM, 3);
        Assert.Equal(language, Prefs().LanguageID);
        // A new save's default language differs from the read-back value, which proves the
        // language really was changed.
        Assert.NotEqual(new SaveData("0").GetPreferences().LanguageID, language);
        Assert.False(Prefs().CutsceneDialogsEnabled);
        Assert.True(Prefs().FriendlyFireEnabled);
        // Loading the title again checks that the saved volume is applied to the menu audio.
        Title(false);
        Engine.Frames(5);
        Assert.Equal(0.9f, AudioPlayerMenus.Instance.BGMVolume, 3);
    }

    [Fact]
    public void ARemappedKeyboardKeyIsWhatTheMenusThenAnswerTo()
    {
        Title();
        Engine.Frames(40);
        // title, Options, row 6 (Controls), Configure
        Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.UpArrow, KeyCode.Return);
        Keys(KeyCode.DownArrow, KeyCode.Return);
        // The ten keys fill the ten bindings in order; the second key, G, becomes Down.
        Keys(KeyCode.T, KeyCode.G, KeyCode.F, KeyCode.H, KeyCode.Y, KeyCode.J, KeyCode.K, KeyCode.N, KeyCode.M, KeyCode.B);
        var kbd = PlatformEnvironment.GetConnectedControllerList()[0];
        Assert.Equal((int)KeyCode.G, kbd.GetKeyBinding(PlayerInput.INPUT_TYPE.DOWN));
        // A new keyboard input filled from the saved profile shows that the remap reached the save
        // and not only the live input.
        var fresh = new KeyboardInput(0);
        PlatformEnvironment.GetAppOwnerSaveData().GetFromJoystickProfile(fresh);
        Assert.Equal((int)KeyCode.G, fresh.GetKeyBinding(PlayerInput.INPUT_TYPE.DOWN));
        // back to Options, back to the main menu (on Options), new Down moves to Extras, then Art Gallery
        Keys(KeyCode.Escape, KeyCode.Escape, KeyCode.S, KeyCode.G, KeyCode.Return, KeyCode.Return);
        Assert.True(Engine.RunUntilScene("Gallery", 120), string.Join("\n", Engine.Log));
    }
}
