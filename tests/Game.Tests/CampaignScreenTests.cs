/*
 * Drives each campaign screen through the simulated engine: a helper resets the engine, roster and
 * platform, and builders fill in the scene data a screen needs before it runs. Keys are then
 * pressed frame by frame, and the asserts check which scene was reached, the session and the save
 * file. Boot must come first in every test because it resets the engine. Screens hand over through
 * static fields that are set before a scene loads and read by the next one:
 * SaveScreenController.NextLevel, LoadingLevel.nextLevel and TempLoadAsync.LevelName.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The campaign screens between the menus and the stages: character select, save screen, loading, stage select,
// stage map and combo shop. Each scene loads from the host's list; what its scene file would hold (slots, stage
// markers, shop columns) and the roster prefab are built here before the first frame. Keyboard 1 plays:
// Return start, O action, U back, W/S up/down, D right.
public class CampaignScreenTests
{
    // A clean run: the roster as its prefab holds it (fighters 1..5, 5 locked in a new save), the platform and its
    // save as the game makes them, the persistent menu audio player of the title screen.
    static void Boot(bool withPlayer = true)
    {
        // Every later step depends on this reset, so nothing from an earlier test carries over.
        Engine.Reset(true);
        // Each fighter gets one name in both languages and a resource path built from its id, e.g.
        // fighter 2 becomes "HERO2" at "Players/P2", the prefab the shop test loads.
        foreach (var c in Engine.Roster(5).charList) { c.charName_ENG = c.charName_PTB = "HERO" + c.characterID; c.resourcePath = "Players/P" + c.characterID; }
        Engine.NewPlatform();
        EngineHost.FillBlankSceneData(new GameObject("AudioPlayerMenus").AddComponent<AudioPlayerMenus>());
        GameState.isOnline = false;
        GameState.currentPlayMode = GameState.Game_Mode.CAMPAIGN;
        GameState.currentDifficulty = GameState.Game_Difficulty.NORMAL;
        // With withPlayer false, slot 0 stays free, so character select starts with nobody joined
        // and Return can join keyboard 1.
        if (withPlayer) PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer(0);
    }

    // The session a finished character select leaves: player 1 with fighter 2 and some score.
    static PlayerSlot[] Session(int score = 0)
    {
        var slots = Engine.Slots();
        slots[0].JoinGame(PlayableCharacterList.GetCharacter(2), PlatformEnvironment.GetPlayerInput(0));
        slots[0].IncreaseScore(score);
        // DontDestroyOnLoad keeps the session alive through the scene loads the test runs next, so
        // later screens can find it.
        Object.DontDestroyOnLoad(GameSession.Create(slots).gameObject);
        return slots;
    }

    static void Keys(params KeyCode[] keys)
    {
        // Each press gets ten frames, so the screen handles one key before the next arrives.
        foreach (KeyCode k in keys) { Engine.Press(k); Engine.Frames(10); }
    }

    static T[] Many<T>(string name, int n = 8) where T : Component
    {
        var a = new T[n];
        // Objects are named by index, e.g. "stage0" to "stage7" for the default eight.
        for (int i = 0; i < n; i++) a[i] = new GameObject(name + i).AddComponent<T>();
        return a;
    }

    static GameObject[] Objects(string name) { return System.Array.ConvertAll(Many<Transform>(name), t => t.gameObject); }

    // The stage grid: stage i loads "Level0<i+1>", Right goes to the next stage.
    static LevelDetail[] Stages()
    {
        var st = Many<LevelDetail>("stage");
        for (int i = 0; i < 8; i++)
        {
            // The scene name is one-based, so index 1 loads "Level02", the name the stage map test
            // expects.
            st[i].idx = i; st[i].sceneToLoad = "Level0" + (i + 1); st[i].levelSprites = new tk2dSprite[0];
            // The modulo closes the ring: stage 7's right neighbour is (7+1)%8 = 0.
            st[i].rightRedirect = new[] { st[(i + 1) % 8] };
        }
        return st;
    }

    static CharSelectSlot[] CharSelect()
    {
        EngineHost.LoadScene("CharacterSelect");
        var voices = Engine.Find<PlayerSelectionAudioList>();
        voices.audioList = new List<PlayerSelectionAudio>();
        // The loop runs up to and including 5, giving six voice entries with indices 0 through 5.
        for (int i = 0; i <= 5; i++)
        {
            var v = new PlayerSelectionAudio();
            // Each entry holds two clips, the second being the same clip as the first.
            v.audios.Add(AudioClip.Create("v", 10, 1, 44100, false)); v.audios.Add(v.audios[0]);
            voices.audioList.Add(v);
        }
        var slots = Many<CharSelectSlot>("slot", 4);
        for (int i = 0; i < 4; i++)
        {
            // Slot indices are one-based (1 to 4), while the array is zero-based.
            slots[i].slotIdx = i + 1;
            slots[i].inputHelper = slots[i].gameObject.AddComponent<GUIInputHelper>();
            EngineHost.FillBlankSceneData(slots[i]);
        }
        Engine.Find<CharSelectGUI>().charSlotArr = slots;
        // Forty frames let the scene finish starting before any key is pressed.
        Engine.Frames(40);
        return slots;
    }

    [Fact]
    public void CharacterSelectJoinsRefusesALockedFighterAndBuildsTheSession()
    {
        Boot(false);
        var slots = CharSelect();
        // Return joins and W lands on fighter 5, which is locked in a new save, so O leaves the
        // slot still selecting.
        Keys(KeyCode.Return, KeyCode.W, KeyCode.O);
        Assert.Equal(5, slots[0].SelectedCharacterID);
        Assert.Equal(CharSelectSlot.ViewState.SelectingCharacter, slots[0].State);

        // Two S steps from fighter 5 reach fighter 2, as the assert on the session shows; the two
        // O presses then finish the selection.
        Keys(KeyCode.S, KeyCode.S, KeyCode.O, KeyCode.O);
        Assert.True(Engine.RunUntilScene("SaveGameScene", 120));
        GameSession session = Engine.Find<GameSession>();
        Assert.Equal(2, session.GetPlayer(0).ChosenCharacter.characterID);
        Assert.Equal(PlayerSlot.PlayableState.InGame, session.GetPlayer(0).SlotState);
        Assert.Equal(PlayerSlot.PlayableState.WaitForJoin, session.GetPlayer(1).SlotState);
        // The continue data in the owner's save also records fighter 2.
        Assert.Equal(2, PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().ChosenCharacter);
    }

    [Fact]
    public void CharacterSelectBackWithNobodyJoinedGoesToTheTitle()
    {
        Boot(false);
        CharSelect();
        // U with no player joined leaves character select and creates no session.
        Keys(KeyCode.U);
        Assert.True(Engine.RunUntilScene("TitleScreen", 60));
        Assert.Null(Engine.Find<GameSession>());
    }

    [Fact]
    public void SaveScreenCommitsTheSaveThenLoadsTheNextSceneThroughLoadingAsync()
    {
        Boot();
        Session();
        // NextLevel has to be set before the load, because the save screen reads it to decide
        // where loading goes.
        SaveScreenController.NextLevel = "LevelSelectScreen";
        EngineHost.LoadScene("SaveGameScene");
        Assert.True(Engine.RunUntilScene("LoadingAsync", 120));
        Assert.Contains("Player 1 - Save result: Success", Engine.Log);
        // One save makes the commit value 1 and writes SaveGame.dat next to the data folder.
        Assert.Equal(1u, PlatformEnvironment.GetAppOwnerSaveData().CurCommitVal);
        Assert.True(File.Exists(Application.dataPath + "/../SaveGame.dat"));
        Assert.Equal("LevelSelectScreen", TempLoadAsync.LevelName);

        // Ten frames are enough for LoadingAsync to load the stage select scene and remove itself.
        Engine.Frames(10);
        Assert.NotNull(Engine.Find<LevelSelectGUI>());
        Assert.Null(Engine.Find<TempLoadAsync>());
    }

    [Theory]
    [InlineData(null, "TitleScreen")]
    [InlineData("Credits", "Credits")]
    public void LoadingRelaysToItsNextLevelOrTheTitle(string next, string expected)
    {
        Boot();
        // With null, the loading scene falls back to TitleScreen; in both cases nextLevel is empty
        // afterwards.
        LoadingLevel.nextLevel = next;
        EngineHost.LoadScene("Loading");
        Assert.True(Engine.RunUntilScene(expected, 5));
        Assert.True(string.IsNullOrEmpty(LoadingLevel.nextLevel));
    }

    // The stage select scene's stage grid, its markers and labels.
    internal static LevelSelectGUI StageSelect()
    {
        var gui = Engine.Find<LevelSelectGUI>();
        // This replaces the scene's grid with the eight-stage ring built by Stages.
        gui.availableStageList = Stages();
        gui.selectedStageList = Objects("sel");
        gui.stageLabelList = Many<tk2dTextMesh>("label");
        return gui;
    }

    [Theory]
    [InlineData(GameState.Game_Mode.CAMPAIGN, "Level01")]
    [InlineData(GameState.Game_Mode.VERSUS, "Versus_Level01")]
    public void StageSelectSkipsLockedStagesAndNamesTheChosenOne(GameState.Game_Mode mode, string expected)
    {
        Boot();
        GameState.currentPlayMode = mode;
        EngineHost.LoadScene("LevelSelectScreen");
        var gui = StageSelect();
        Engine.Frames(40);

        Keys(KeyCode.D);
        // Right from stage 0 points at stage 1, which is locked, so the selection stays at 0.
        Assert.Equal(0, gui.m_curSelectedIdx);
        Keys(KeyCode.O);
        Assert.True(Engine.RunUntilScene("SaveGameScene", 60));
        // In versus mode the chosen stage's name carries a "Versus_" prefix.
        Assert.Equal(expected, SaveScreenController.NextLevel);
    }

    [Fact]
    public void StageMapWalksThePartyToTheNextStageAndLoadsIt()
    {
        Boot();
        Session();
        // The current stage Level2 makes the map walk to marker 1 and load "Level02".
        PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(GameState.Level.Level2);
        EngineHost.LoadScene("LevelTransitionScreen");
        var gui = Engine.Find<LevelTransitionGUI>();
        gui.availableStageList = Stages();
        gui.selectedStageList = Objects("sel");
        gui.stageLabelList = Many<tk2dTextMesh>("label");
        gui.playerPosList = Objects("pos");
        // Moving marker 1 to x = 100 lets the assert see that the party sprite ended on it.
        gui.playerPosList[1].transform.position = new Vector3(100, 0, 0);
        gui.animatedMinis = Many<tk2dSpriteAnimator>("mini", 4);
        gui.animatedLoadingTxt.transform.parent = new GameObject("loading").transform;

        // Six hundred frames leave time for the walk before loading begins.
        Assert.True(Engine.RunUntilScene("LoadingAsync", 600));
        Assert.Equal(new Vector3(100, 0, 0), gui.playersSprite.transform.position);
        Assert.Equal("Level02", TempLoadAsync.LevelName);
    }

    [Fact]
    public void ShopTakesThePriceFromTheScoreRefusesWhatItCannotPayThenSaves()
    {
        Boot();
        // the fighter's prefab (missing art): a still fighter 2, as the shop only stands it at its column
        GameObject fighter = Resources.Load<GameObject>("Players/P2");
        // A controller with id 2 is added only if the prefab has none, and it is disabled so the
        // fighter stands still.
        if (fighter.GetComponent<NormalPlayerController>() == null) fighter.AddComponent<NormalPlayerController>().i_characterID = 2;
        fighter.GetComponent<NormalPlayerController>().enabled = false;
        new GameObject("PhotonManager").AddComponent<PhotonManager>();
        PhotonManager.PlayInOfflineMode();
        PlayerSlot player = Session(3000)[0];
        SaveScreenController.NextLevel = "LevelTransitionScreen";
        EngineHost.LoadScene("ComboShopScene");
        var gui = Shop();
        // Three hundred sixty frames let the shop finish opening before input.
        Engine.Frames(360);

        Keys(KeyCode.O, KeyCode.O);
        // Two O presses pick ComboPunch and confirm it: 3000 − 1000 left = 2000 paid, and the
        // punch upgrade reaches level 1.
        Assert.Equal(1000, player.TotalScore);
        Assert.Equal(1, PlatformEnvironment.GetAppOwnerSaveData().GetCharacterUpgrades(2).ComboPunch);
        Keys(KeyCode.O);
        Assert.Equal(ShopSlot.ViewState.UpgradeMenu, gui.shopSlot[0].CurrentViewState);
        // A third O with only 1000 left buys nothing: the column stays in its upgrade menu and the
        // score is unchanged.
        Assert.Equal(1000, player.TotalScore);

        Keys(KeyCode.U);
        Assert.True(Engine.RunUntilScene("SaveGameScene", 600));
        // After U, the save keeps the remaining 1000 as its XP.
        Assert.Equal(1000, PlatformEnvironment.GetAppOwnerSaveData().AmountXP);
    }

    // The shop scene's four columns, each with its upgrade and confirm buttons.
    static ComboShopGUI Shop()
    {
        var gui = Engine.Find<ComboShopGUI>();
        gui.shopSlot = Many<ShopSlot>("column", 4);
        foreach (ShopSlot s in gui.shopSlot)
        {
            // IndexOf gives each column its player index, 0 to 3.
            s.playerIdx = System.Array.IndexOf(gui.shopSlot, s);
            s.controller = gui.controller;
            // The button order matches shopItems below: ComboPunch first, then ExtraLife.
            s.upgradeMenuItems = new List<GUIButtonDispatcher> { Engine.Button(s, "OnComboPunchBtn"), Engine.Button(s, "OnExtraLifeBtn") };
            s.shopItems = new List<ShopItem>(Many<ShopItem>("item", 2));
            s.shopItems[0].enum_item = ComboShopController.ComboItem.ComboPunch;
            s.shopItems[1].enum_item = ComboShopController.ComboItem.ExtraLife;
            s.confirmMenuItems = new List<GUIButtonDispatcher> { Engine.Button(s, "OnConfirmBuyBtn"), Engine.Button(s, "OnCancelBuyBtn") };
            EngineHost.FillBlankSceneData(s);
        }
        return gui;
    }

    // A stage clear opens the shop with the fighter of the offline room the title made, the menu music
    // player gone with the stage; the shop's way back to stage select fades that screen in and opens its input.
    [Fact]
    public void AfterAStageClearTheShopOpensAndItsStageSelectRouteTakesInput()
    {
        PlayerSlot[] slots = StageTests.Boot();
        Engine.FighterPrefab("Players/StageHero").GetComponent<NormalPlayerController>().i_characterID = 1;
        new GameObject("PhotonManager").AddComponent<PhotonManager>();
        PhotonManager.PlayInOfflineMode();
        StageTests.Level01(slots);
        // Starting the clear event's Run coroutine directly ends the stage without playing it.
        Object.FindObjectOfType<StageClearEvent>().StartCoroutine("Run");
        Assert.True(Engine.RunUntilScene("ComboShopScene", 900));
        Shop();
        Engine.Frames(360);
        Assert.NotNull(Engine.Find<NormalPlayerController>());
        // Once the shop is open, the fighter is present and input is not blocked.
        Assert.False(GUIState.IsAllInputBlocked);

        // NextLevel points U's route at stage select rather than the stage map.
        SaveScreenController.NextLevel = "LevelSelectScreen";
        Keys(KeyCode.U);
        Assert.True(Engine.RunUntilScene("LevelSelectScreen", 600));
        StageSelect();
        Engine.Frames(60);
        Assert.False(GUIState.IsAllInputBlocked);
        // U on stage select goes back to the title.
        Keys(KeyCode.U);
        Assert.True(Engine.RunUntilScene("TitleScreen", 120));
    }
}
