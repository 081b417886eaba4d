/*
 * Builds cut-scenes, dialog boxes and scene objects in code, then checks frame by frame what the
 * game's cut-scene steps, dialogs, ending, credits, game-over curtain, gallery and camera scroll
 * do. Each test starts from Boot, which resets the engine, makes a roster of 11 and ensures the
 * platform has an implementation. It then loads the strings in one language and returns the
 * owner's save data. Step and Cutscene assemble action lists by writing fields through reflection,
 * and Session puts keyboard 1 in slot 0 with a character for steps that need a player. Input comes
 * from Engine.Frames and key presses, and scene changes are awaited with RunUntilScene under a
 * frame cap.
 */
using System.Collections.Generic;
using System.Reflection;
using GalbeLor.Tools.Localization;
using Platform;
using UnityEngine;
using Xunit;

// Cut-scenes (AC action lists of the game's Action* steps), dialogs, the ending, credits, the
// post-credits scenes and the art gallery. What a scene file or asset would hold (action lists,
// dialog data, the roster, button wiring) is built here.
public class CutsceneTests
{
    /// <summary>
    /// Covers private and static members so Boot can reach the private static s_impl field of
    /// PlatformEnvironment.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    // The engine from a clean state, with what the boot scene leaves behind: the roster, the
    // platform and its save, and the strings.
    static SaveData Boot(Language language = Language.English)
    {
        Engine.Reset(true);
        Engine.Roster(11);
        // Running the static constructor first means its own setup of s_impl has already happened
        // before the field is read, so the check below is not undone later when the type is first
        // touched.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PlatformEnvironment).TypeHandle);
        FieldInfo impl = typeof(PlatformEnvironment).GetField("s_impl", Any);
        // The cast to UnityEngine.Object makes Unity's overloaded equality count a destroyed
        // implementation as null as well. A new WinSteamPlatform is created only then, so a live
        // one is reused across tests.
        if ((impl.GetValue(null) as Object) == null) impl.SetValue(null, WinSteamPlatform.Create());
        LocalizationTool.InitWithLanguage(language);

        // These static flags outlive a test, so each one is reset here; otherwise a test left with
        // input blocked or a fade running would make the next one drop its clicks.
        GameState.isOnline = false;
        GameState.currentCutsceneDialogsEnabled = true;
        GUIState.IsAllInputBlocked = false;
        GUIState.IsTransitioning = false;
        return PlatformEnvironment.GetAppOwnerSaveData();
    }

    /// <summary>
    /// fieldValues are name/value pairs; for example ("m_object", door, "m_enabled", false) sets
    /// two fields. An odd count makes fieldValues[i + 1] run off the end and throw.
    /// </summary>
    static T Step<T>(params object[] fieldValues) where T : AC.Action
    {
        T step = ScriptableObject.CreateInstance<T>();
        for (int i = 0; i < fieldValues.Length; i += 2) Engine.Set(step, (string)fieldValues[i], fieldValues[i + 1]);
        return step;
    }

    static AC.Cutscene Cutscene(params AC.Action[] actions)
    {
        var cs = new GameObject("Cutscene").AddComponent<AC.Cutscene>();
        // The list keeps the order of the arguments, which is the order the steps are expected to
        // run in.
        cs.actions = new List<AC.Action>(actions);
        return cs;
    }

    // One player in game (slot 0, keyboard 1) playing this character.
    static GameSession Session(int characterId)
    {
        IPlatformInput input = PlatformEnvironment.GetConnectedControllerList()[0];
        input.AssociateWithPlayer(0);
        var slots = Engine.Slots();
        slots[0].JoinGame(PlayableCharacterList.GetCharacter(characterId), input);
        var body = new GameObject("Player");
        // The body stays inactive, so NormalPlayerController does not wake; only its character id
        // and the slot's private link to it are needed.
        body.SetActive(false);
        body.AddComponent<NormalPlayerController>().i_characterID = characterId;
        Engine.Set(slots[0], "m_playerController", body.GetComponent<NormalPlayerController>());
        return GameSession.Create(slots);
    }

    /// <summary>
    /// Both load steps are given "Credits"; the synchronous one is expected to land there directly,
    /// the async one by way of the LoadingAsync scene.
    /// </summary>
    [Theory]
    [InlineData(typeof(ActionLoadLevel), "Credits")]
    [InlineData(typeof(ActionLoadLevelAsync), "LoadingAsync")]
    public void CutsceneRunsItsStepsInOrderAndItsLoadStepLoadsTheScene(System.Type loadStep, string scene)
    {
        Boot();
        EngineHost.LoadScene("EndGameOver");
        var door = new GameObject("Door");
        AC.Cutscene inner = Cutscene(Step<ActionTemplate>());
        var load = (AC.Action)ScriptableObject.CreateInstance(loadStep);
        Engine.Set(load, "m_loadLevel", "Credits");
        AC.Cutscene cs = Cutscene(
            Step<ActionGUIInputControl>("m_blockAllPlayers", true),
            Step<ActionEnableGameObject>("m_object", door, "m_enabled", false),
            Step<ActionRunCutscene>("m_cutscene", inner, "m_waitCompletion", true),
            load);

        cs.Interact();
        // Two frames are enough for the first two steps to run; since m_waitCompletion is true,
        // the outer cut-scene then sits on ActionRunCutscene while the inner one runs.
        Engine.Frames(2);
        Assert.True(GUIState.IsAllInputBlocked);
        Assert.False(door.activeSelf);
        Assert.True(inner.IsRunning);
        Assert.IsType<ActionRunCutscene>(cs.CurrentAction);

        // The scene change must come within 600 frames, then five more frames let the credits GUI
        // appear.
        Assert.True(Engine.RunUntilScene(scene, 600));
        Engine.Frames(5);
        Assert.NotNull(Engine.Find<CreditsGUI>());
    }

    // The glyph quads of a text mesh that show (a collapsed quad is all zero).
    static int Typed(tk2dTextMesh text)
    {
        Vector3[] v = text.GetComponent<MeshFilter>().sharedMesh.vertices;
        int n = 0;
        // Each glyph is a quad of four vertices, so the loop steps by 4 and tests the fourth. A
        // quad left all zero is not yet shown; eight typed glyphs give 8.
        for (int i = 0; i < v.Length; i += 4) if (v[i + 3] != Vector3.zero) n++;
        return n;
    }

    [Theory]
    [InlineData(Language.English, "New Game")]
    [InlineData(Language.Portuguese, "Novo Jogo")]
    public void DialogShowsItsLinesInTheCurrentLanguageAndCloses(Language language, string first)
    {
        Boot(language);
        Session(1);
        var data = ScriptableObject.CreateInstance<DialogData>();
        var scene = new DialogData.Scene();
        data.Scenes = new List<DialogData.Scene> { scene };
        foreach (var line in new[] { "IDS_MENU_NEW_GAME", "IDS_HUD_GAME_OVER" })
        {
            // Each AddDialogReturn appends one entry, so id is its index: 0 for the first line, 1
            // for the second.
            var info = scene.conditions[0].AddDialogReturn();
            info.id = scene.conditions[0].dialogs.Count - 1;
            info.referenceName = line;
            info.FixID();
        }

        var boxObject = new GameObject("DialogBox");
        // The box is wired while inactive, so Text and WriteSpeed are already set when DialogBox
        // first wakes on SetActive(true).
        boxObject.SetActive(false);
        new GameObject("Visuals").transform.parent = boxObject.transform;
        var text = new GameObject("Text").AddComponent<tk2dTextMesh>();
        text.maxChars = 64;
        DialogBox box = boxObject.AddComponent<DialogBox>();
        box.Text = text;
        box.WriteSpeed = 0.1f; // a glyph every 6 frames
        EngineHost.FillBlankSceneData(box);
        boxObject.SetActive(true);
        Engine.Set(box, "_dialogsInfo", data);

        AC.Cutscene cs = Cutscene(Step<ActionDialog>("dialogObject", box, "_dialogId", 0));
        cs.Interact();
        // At one glyph every 6 frames, 30 frames type about 5 glyphs. The range 3 to Length - 1
        // checks that typing has begun and not finished; 6 * Length more frames finish it.
        Engine.Frames(30);
        Assert.True(boxObject.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(first, text.text);
        Assert.InRange(Typed(text), 3, first.Length - 1); // the line is being typed, glyph by glyph
        Engine.Frames(6 * first.Length);
        Assert.Equal(first.Length, Typed(text));

        // O is keyboard 1's action key; it moves the dialog to its second line while the cut-scene
        // keeps running.
        Engine.Press(KeyCode.O);
        Engine.Frames(30);
        Assert.Equal(LocalizationTool.GetText(LocalizedTextID.IDS_HUD_GAME_OVER), text.text);
        Assert.True(cs.IsRunning);

        // 150 frames let the second line finish typing before O closes the box and ends the
        // cut-scene.
        Engine.Frames(150);
        Engine.Press(KeyCode.O);
        Engine.Frames(2);
        Assert.False(boxObject.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(cs.IsRunning);
    }

    [Fact]
    public void EndingUnlocksWhatThePartyEarnedAndSetsNewGamePlus()
    {
        SaveData save = Boot();
        // Finishing on HARD should move the save to ELITE: stage progress Level1, selected
        // difficulty ELITE and New Game Plus.
        GameState.currentDifficulty = GameState.Game_Difficulty.HARD;
        save.GetContinueData().SetSelectedDifficulty(GameState.Game_Difficulty.HARD);
        EngineHost.LoadScene("Ending");
        Session((int)FinalSceneController.PLAYERS.Jurandir);
        var ending = Engine.Find<FinalSceneController>();
        // A short one-line dialog of 0.1 s replaces the orbs' action, and the loop waits up to 400
        // frames for its text to appear.
        ending.fa_orbes = new FinalAction { b_dialog = true, str_textId = "IDS_HUD_GAME_OVER", f_showTime = 0.1f };
        for (int i = 0; i < 400 && ending.txt_text.text == ""; i++) Engine.Frames(1);
        Assert.Equal(LocalizationTool.GetText(LocalizedTextID.IDS_HUD_GAME_OVER), ending.txt_text.text);

        Assert.True(Engine.RunUntilScene("SaveGameScene", 1200));
        // Jurandir's session unlocks Jurandira but not Daniel, and his campaign is recorded as
        // completed.
        Assert.True(save.DidCharacterCompletedCampaign(1));
        Assert.True(save.IsCharacterUnlocked((int)FinalSceneController.PLAYERS.Jurandira));
        Assert.False(save.IsCharacterUnlocked((int)FinalSceneController.PLAYERS.Daniel));
        Assert.Equal(GameState.Level.Level1, save.GetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE));
        Assert.True(save.GetContinueData().IsNewGamePlus);
        Assert.Equal(GameState.Game_Difficulty.ELITE, save.GetContinueData().SelectedDifficulty);
        Assert.Equal("Credits", SaveScreenController.NextLevel);
    }

    [Theory]
    [InlineData(false, "TitleScreen")]
    [InlineData(true, "EndGameOver")]
    public void CreditsSkipOnStartToWhereTheyCameFrom(bool fromEnding, string next)
    {
        Boot();
        EngineHost.LoadScene("Credits");
        if (fromEnding) Session(1);
        var gui = Engine.Find<CreditsGUI>();
        var lastLine = new GameObject("LastLine").transform;
        lastLine.parent = Engine.Get<Transform>(gui, "m_creditsBody");
        lastLine.localPosition = new Vector3(0, -1000, 0);

        Engine.Frames(5);
        Assert.True(gui.controlsMask.gameObject.activeSelf);
        // The first Return only hides the controls mask and stays in Credits. The second leaves,
        // to TitleScreen without a session or EndGameOver with one, and clears GoTo3DScene.
        Engine.Press(KeyCode.Return);
        Assert.False(gui.controlsMask.gameObject.activeSelf);
        Assert.Equal("Credits", EngineHost.ActiveSceneName);
        Engine.Frames(1);
        Engine.Press(KeyCode.Return);
        Engine.Frames(1);
        Assert.Equal(next, EngineHost.ActiveSceneName);
        Assert.False(CreditsController.GoTo3DScene);
    }

    [Theory]
    [InlineData(true, "Quarto_Final_Jogo")]
    [InlineData(false, "Splashes")]
    public void GameOverCurtainGoesToTheFinalRoomOrBackToTheSplashes(bool goTo3D, string next)
    {
        Boot();
        EngineHost.LoadScene("EndGameOver");
        CreditsController.GoTo3DScene = goTo3D;

        Assert.True(Engine.RunUntilScene(next, 600));
        // With GoTo3DScene set, the curtain goes to the final room first and that room must then
        // reach Splashes within 1200 frames.
        if (goTo3D) Assert.True(Engine.RunUntilScene("Splashes", 1200));
    }

    // The Gallery scene with one page of three pictures in two columns (a short last row), its overlay
    // closed and the exit popup's confirm button wired, as the scene file holds them.
    static GalleryGUI Gallery()
    {
        Boot();
        EngineHost.LoadScene("Gallery");
        var gui = Engine.Find<GalleryGUI>();
        var page = Engine.Find<GalleryGridContainer>();
        page.transform.parent = Engine.Get<Transform>(gui, "m_mainContainer");
        // A limit of two columns with cells at (0,0), (100,0) and (0,-100) gives a full first row
        // and a second row holding only Art 2.
        Engine.Set(page, "m_columnSizeLimit", 2);
        Engine.Set(page, "m_pickDynamicIndexes", true);
        for (int i = 0; i < 3; i++)
        {
            var cell = new GameObject("Art" + i);
            cell.AddComponent<BoxCollider>();
            cell.AddComponent<GUIButtonDispatcher>().selectorElement = new GameObject("Selector" + i);
            var item = cell.AddComponent<GalleryItem>();
            item.m_name = "Art " + i;
            item.m_textureToLoadResourcesPath = "LoadingImages/Art" + i;
            cell.transform.parent = page.transform;
            cell.transform.position = new Vector3(i % 2 * 100, -(i / 2) * 100, 0);
        }
        // The overlay starts closed, so the first Return opens an item rather than acting on an
        // open picture.
        Engine.Get<Transform>(gui.galleryOverlayGUI, "m_overlay").gameObject.SetActive(false);
        GUIButtonDispatcher confirm = gui.exitPopupConfirmBtn;
        confirm.target = gui.gameObject;
        confirm.onClickMethod = "OnConfirmExitBtn";
        // A click on the confirm button's tk2dUIItem sends OnBtnClick to its own object, and the
        // dispatcher then calls OnConfirmExitBtn on the gallery GUI.
        var uiItem = confirm.GetComponent<tk2dUIItem>();
        uiItem.sendMessageTarget = confirm.gameObject;
        uiItem.SendMessageOnClickMethodName = "OnBtnClick";
        return gui;
    }

    [Fact]
    public void GalleryOpensAnItemClosesItAndExitsThroughThePopup()
    {
        var gui = Gallery();
        Engine.Frames(40);
        // Right moves the cursor from Art 0 to Art 1 before Return opens it.
        Engine.Press(KeyCode.RightArrow);
        Engine.Press(KeyCode.Return);
        Engine.Frames(40);
        Assert.True(gui.galleryOverlayGUI.ImageIsOpened);
        Assert.Equal("Art 1", Engine.Get<tk2dTextMesh>(gui, "m_itemNameLabel").text);

        // The first Escape only closes the open picture; the popup stays hidden until a second
        // Escape, and Return then confirms the exit to the title.
        Engine.Press(KeyCode.Escape);
        Engine.Frames(40);
        Assert.False(gui.galleryOverlayGUI.ImageIsOpened);
        Assert.False(gui.exitPopupPanel.activeSelf);

        Engine.Press(KeyCode.Escape);
        Assert.True(gui.exitPopupPanel.activeSelf);
        Engine.Press(KeyCode.Return);
        Assert.True(Engine.RunUntilScene("TitleScreen", 120));
    }

    // Down from the end of the first row finds only the short last row's empty cell: the cursor stays on
    // its picture, which Return then opens.
    [Fact]
    public void GalleryCursorStaysOnItsItemWhenDownMeetsAnEmptyCell()
    {
        var gui = Gallery();
        Engine.Frames(40);
        Engine.Press(KeyCode.RightArrow);
        // Down from Art 1 at (100,0) meets the empty cell at (100,-100), so Return still opens Art
        // 1.
        Engine.Press(KeyCode.DownArrow);
        Engine.Press(KeyCode.Return);
        Engine.Frames(40);
        Assert.True(gui.galleryOverlayGUI.ImageIsOpened);
        Assert.Equal("Art 1", Engine.Get<tk2dTextMesh>(gui, "m_itemNameLabel").text);
    }

    // A smooth scroll to a point left of the camera target, easing out to an end speed of 0, gets there and
    // the cut-scene goes on to its next step.
    [Fact]
    public void ASmoothScrollLeftwardReachesItsPointAndTheCutsceneGoesOn()
    {
        Boot();
        CameraTargetController target = new GameObject("CameraTarget").AddComponent<CameraTargetController>();
        target.transform.position = new Vector3(300, 0, 0);
        Transform point = new GameObject("Point").transform;
        point.position = new Vector3(200, 0, 0);
        GameObject after = new GameObject("After");
        AC.Cutscene cs = Cutscene(
            Step<ActionScrollCameraSmooth>("m_cameraTarget", target, "m_target", point, "m_speed", 20000f, "ease", EaseType.Out),
            Step<ActionEnableGameObject>("m_object", after, "m_enabled", false));

        cs.Interact();
        // The loop ends once the next step disables After, within 600 frames. The sleep lets real
        // time pass between frames for the scroll; it must then end exactly on x 200.
        for (int i = 0; i < 600 && after.activeSelf; i++)
        {
            Engine.Frames(1);
            System.Threading.Thread.Sleep(1); // the scroll runs on real time
        }
        Assert.False(after.activeSelf);
        Assert.Equal(200f, target.transform.position.x);
    }

    // A line three lines tall (the box holds two) with no space to break on is paged by height and the
    // dialog closes.
    [Fact]
    public void ATallDialogLineWithNoSpaceIsPagedByHeightAndCloses()
    {
        Boot();
        Session(1);
        // The shared string table is edited in place, so the finally block puts the original entry
        // back for later tests.
        string[] strings = Engine.Get<string[]>(typeof(LocalizationTool), "s_textArr");
        string kept = strings[(int)LocalizedTextID.IDS_MENU_NEW_GAME];
        // Three lines with no spaces; the box holds two, so the first page is expected to be
        // "AAAA\nBBBB" and the rest a later page.
        strings[(int)LocalizedTextID.IDS_MENU_NEW_GAME] = "AAAA\nBBBB\nCCCC";
        try
        {
            var data = ScriptableObject.CreateInstance<DialogData>();
            var scene = new DialogData.Scene();
            data.Scenes = new List<DialogData.Scene> { scene };
            var info = scene.conditions[0].AddDialogReturn();
            info.id = 0;
            info.referenceName = "IDS_MENU_NEW_GAME";
            info.FixID();

            var boxObject = new GameObject("DialogBox");
            boxObject.SetActive(false);
            new GameObject("Visuals").transform.parent = boxObject.transform;
            var text = new GameObject("Text").AddComponent<tk2dTextMesh>();
            text.maxChars = 64;
            DialogBox box = boxObject.AddComponent<DialogBox>();
            box.Text = text;
            box.WriteSpeed = 0.01f;
            EngineHost.FillBlankSceneData(box);
            boxObject.SetActive(true);
            Engine.Set(box, "_dialogsInfo", data);

            AC.Cutscene cs = Cutscene(Step<ActionDialog>("dialogObject", box, "_dialogId", 0));
            cs.Interact();
            Engine.Frames(30);
            Assert.Equal("AAAA\nBBBB", text.text);
            // Up to 10 presses 30 frames apart page through the line until the dialog closes.
            for (int i = 0; i < 10 && cs.IsRunning; i++) { Engine.Press(KeyCode.O); Engine.Frames(30); }
            Assert.False(cs.IsRunning);
        }
        finally { strings[(int)LocalizedTextID.IDS_MENU_NEW_GAME] = kept; }
    }

    // The ending played with no game session (started on its own) still saves and goes on to the credits.
    [Fact]
    public void EndingWithoutASessionStillGoesToTheSave()
    {
        SaveData save = Boot();
        // No Session is called, so the ending runs with no players joined and must still reach the
        // save and set New Game Plus.
        EngineHost.LoadScene("Ending");
        var ending = Engine.Find<FinalSceneController>();
        ending.fa_orbes = new FinalAction { b_dialog = true, str_textId = "IDS_HUD_GAME_OVER", f_showTime = 0.1f };
        Assert.True(Engine.RunUntilScene("SaveGameScene", 1200));
        Assert.True(save.GetContinueData().IsNewGamePlus);
    }
}
