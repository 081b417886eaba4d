using System.Collections.Generic;
using System.IO;
using DS4InputManaged;
using GalbeLor.Tools.Localization;
using Platform;
using UnityEngine;
using XInputDotNetPure;
using Xunit;
using XB = XInputDotNetPure.ButtonState;
using DB = DS4InputManaged.ButtonState;

// Pad config pages, the splashes' skip, the title's owner and save check, menu input helpers, language refresh.
// The title screen is built as MenuTests builds it.
public class ControlsTests : System.IDisposable
{
    public void Dispose() { GamePad.ResetAll(); DS4Pad.ResetAll(); GUIState.IsAllInputBlocked = false; GUIState.IsTransitioning = false; }
    static List<IPlatformInput> Inputs { get { return PlatformEnvironment.GetConnectedControllerList(); } }

    // One pad on slot 0 with the button at the given index of its state's constructor pressed (-1: none).
    static void Pad(bool ds4, int button)
    {
        var b = new int[11];
        if (button >= 0) b[button] = 1;
        if (ds4) DS4Pad.SetState(0, new DS4PadState(true, new DS4PadButtons((DB)b[0], (DB)b[1], (DB)b[2], (DB)b[3], (DB)b[4],
            (DB)b[5], (DB)b[6], (DB)b[7], (DB)b[8], (DB)b[9], (DB)b[10]), new DS4PadDPad(), new DS4PadThumbSticks(), new DS4PadTriggers()));
        else GamePad.SetState(PlayerIndex.One, new GamePadState(true, new GamePadButtons((XB)b[0], (XB)b[1], (XB)b[2], (XB)b[3],
            (XB)b[4], (XB)b[5], (XB)b[6], (XB)b[7], (XB)b[8], (XB)b[9], (XB)b[10]), new GamePadDPad(), new GamePadThumbSticks(), new GamePadTriggers()));
    }

    static void Tap(bool ds4, int button) { Pad(ds4, button); Engine.Frames(3); Pad(ds4, -1); Engine.Frames(3); }

    static T[] Many<T>(int n) where T : Component
    {
        var a = new T[n];
        for (int i = 0; i < n; i++) a[i] = new GameObject("k" + i).AddComponent<T>();
        return a;
    }

    // XInput: A, B, (A again: in use), Y, X, RB; DualShock: Cross, Circle, (Cross), Triangle, Square, R1.
    [Theory]
    [InlineData(false, 7, 8, 10, 9, 5)]
    [InlineData(true, 0, 1, 3, 2, 5)]
    public void APadPageRemapsItsButtonsAndSavesTheProfile(bool ds4, params int[] buttons)
    {
        MenuTests.Title();
        Pad(ds4, -1); // connected before the platform's scan, one second after its start
        Engine.Find<XInputConfigPage>().keySprite = Many<tk2dSprite>(5);
        Engine.Find<DualShockConfigPage>().keySprite = Many<tk2dSprite>(5);
        tk2dTextMesh warn = ds4 ? Engine.Find<DualShockConfigPage>().alreadyInUseWarn : Engine.Find<XInputConfigPage>().alreadyInUseWarn;
        Engine.Frames(70);
        IPlatformInput pad = Inputs[2];
        // title, Options, row 6 (Controls), two devices on to the pad, Configure
        MenuTests.Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.UpArrow, KeyCode.Return,
            KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.Equal(ds4 ? "DualShock4 Controller #1" : "XBOX Controller #1", Engine.Find<ControlsGUI>().inputTitle.text);
        Tap(ds4, buttons[0]); Tap(ds4, buttons[1]);
        Tap(ds4, buttons[0]);
        Assert.True(warn.gameObject.activeSelf);
        for (int i = 2; i < 5; i++) Tap(ds4, buttons[i]);
        Assert.False(warn.gameObject.activeSelf);

        IPlatformInput fresh = ds4 ? new DualShock4Controller(0, 0) : new XInputController(0, PlayerIndex.One);
        PlatformEnvironment.GetAppOwnerSaveData().GetFromJoystickProfile(fresh);
        for (int i = 0; i < 5; i++) // PUNCH..SPECIAL: A,B,Y,X,RB / Cross,Circle,Triangle,Square,R1
            Assert.Equal(new[] { 0, 1, 3, 2, 4 }[i], fresh.GetKeyBinding((PlayerInput.INPUT_TYPE)(4 + i)));
        Pad(ds4, buttons[2]); Engine.Frames(1);
        Assert.True(pad.JumpPressed && pad.GUIActionPress);
    }

    // A joystick that is no XBOX or DualShock pad is listed as a generic one; its page binds buttons and axis
    // directions in order and refuses one in use.
    [Fact]
    public void GenericJoystickIsListedAndItsPageBindsButtonsAndAxesAndRefusesOneInUse()
    {
        MenuTests.Title();
        Input.SetJoystickNames("USB Gamepad"); // connected before the platform's scan, one second after its start
        GenericJoystickConfigPage page = Engine.Find<ControlsGUI>().joyPage;
        page.key = Many<tk2dTextMesh>(10);
        Engine.Frames(70);
        var joy = Assert.IsType<GenericJoystickInput>(Inputs[2]);
        // title, Options, row 6 (Controls), two devices on to the joystick
        MenuTests.Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.UpArrow, KeyCode.Return,
            KeyCode.RightArrow, KeyCode.RightArrow);
        Assert.Equal("USB Gamepad", Engine.Find<ControlsGUI>().inputTitle.text);
        Assert.Equal("-", page.key[(int)PlayerInput.INPUT_TYPE.PUNCH].text);
        MenuTests.Keys(KeyCode.DownArrow, KeyCode.Return); // Configure
        Engine.Frames(20); // the axes' resting values are sampled for half a second
        foreach (KeyCode k in new[] { KeyCode.Joystick1Button3, KeyCode.Joystick1Button5, KeyCode.Joystick1Button3 })
        { EngineHost.HoldKey(k); Engine.Frames(3); EngineHost.ReleaseKey(k); Engine.Frames(3); }
        Assert.Equal("O 'botão 4' JÁ FOI USADO", page.alreadyInUseWarn.text);
        Input.SetAxis("joystick 1 analog 2", -1f);
        Engine.Frames(3);
        Assert.Equal(new[] { "botão 4", "botão 6", "Eixo 2 -" }, new[] { page.key[0].text, page.key[1].text, page.key[2].text });
        float dir;
        Assert.Equal("joystick 1 analog 2", joy.GetAxisBinding(PlayerInput.INPUT_TYPE.LEFT, out dir));
        Assert.Equal(-1f, dir);
    }

    static int FramesToOpeningPressingReturn()
    {
        MenuTests.Splashes();
        int n = 0;
        for (; n < 900 && EngineHost.ActiveSceneName != "Opening"; n += 5) { Engine.Press(KeyCode.Return); Engine.Frames(4); }
        return n;
    }

    [Fact]
    public void SplashesAreSkippableOnlyAfterTheFirstFullRun()
    {
        Engine.Set(typeof(SplashesSceneGUI), "s_isFirstTime", true);
        MenuTests.Boot();
        int first = FramesToOpeningPressingReturn();
        int second = FramesToOpeningPressingReturn();
        Assert.InRange(first, 400, 480);  // 1.5 s, three splashes of 1.5 s, pauses
        Assert.InRange(second, 120, 200); // only the waits between them
    }

    [Fact]
    public void StartOnTheTitleAppliesTheSavedProfilesWithTheMasterInputAsOwner()
    {
        MenuTests.Title();
        var saved = new KeyboardInput(0);
        saved.SetKeyBinding(PlayerInput.INPUT_TYPE.PUNCH, (int)KeyCode.Z);
        PlatformEnvironment.GetAppOwnerSaveData().SetToJoystickProfile(saved);
        Engine.Frames(40);
        MenuTests.Keys(KeyCode.Return);
        Assert.Equal((int)KeyCode.Z, Inputs[0].GetKeyBinding(PlayerInput.INPUT_TYPE.PUNCH));
        Assert.Null(PlatformEnvironment.GetPlayerInput(0)); // the master input owns the app and takes no slot
        Assert.Contains("switch state: SignInModalView -> MainMenuView", Engine.Log);
    }

    // The save check runs when CheckSignIn promotes a new owner (console sign-in; on PC the master input is
    // always the owner, so the title never reaches it); the promotion's steps are taken here.
    [Fact]
    public void SaveCheckShowsALoadErrorThenCreatesTheSaveAndOpensTheMainMenu()
    {
        TitleSceneGUI gui = MenuTests.Title();
        string file = Path.Combine(Path.GetDirectoryName(Application.dataPath), "SaveGame.dat");
        File.WriteAllText(file, "not a save");
        var check = Engine.Find<TitleSceneCheckSaveDataGUI>();
        check.warningDialogDismissBtn.sendMessageTarget = check.gameObject;
        check.warningDialogDismissBtn.SendMessageOnClickMethodName = "OnDismissWarningDialog";
        Engine.Frames(40);
        // CheckSignIn's steps when it promotes the pressing device (keyboard 1)
        Engine.Set(gui, "m_input", Inputs[0]);
        Inputs[0].AssociateWithPlayer(0);
        gui.SwitchState(TitleSceneGUI.ViewState.CheckingSaveDataView);
        GUIState.IsAllInputBlocked = true;
        Engine.Frames(30);
        Assert.True(check.warningDialogPanel.activeSelf);
        Assert.Equal(LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_TITLE), check.warningDialogPanelTitleTxt.text);
        Assert.Equal(LocalizationTool.GetText(LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_CORRUPTED), check.warningDialogPanelDescTxt.text);
        MenuTests.Keys(KeyCode.O); // the owner's action key dismisses it
        Engine.Frames(120);
        Assert.False(check.warningDialogPanel.activeSelf);
        Assert.Contains("switch state: CheckingSaveDataView -> MainMenuView", Engine.Log);
        Assert.True(new SaveData("0").ParseJsonData(SaveData.FromBinaryData(File.ReadAllBytes(file), false)));
    }

    [Fact]
    public void ChangingTheLanguageInOptionsRefreshesTheListedLabels()
    {
        MenuTests.Title();
        PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().LanguageID = Language.English;
        var label = new GameObject("label").AddComponent<tk2dTextMesh>();
        var loc = label.gameObject.AddComponent<LocalizedText_tk2d>();
        loc.referenceID = (int)LocalizedTextID.IDS_HUD_PRESS_START;
        loc.scaleAdjust[(int)Language.Portuguese] = 0.8f;
        var all = Engine.Find<RefreshLocalizedStrings>();
        all.list.Add(null);
        all.list.Add(loc);
        string english = LocalizationTool.GetText(LocalizedTextID.IDS_HUD_PRESS_START);
        Engine.Frames(40);
        // title, Options, row 2 (language), next language
        MenuTests.Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow,
            KeyCode.RightArrow);
        Assert.Equal(Language.Portuguese, LocalizationTool.CurrentLanguage);
        Assert.Equal(LocalizationTool.GetText(LocalizedTextID.IDS_HUD_PRESS_START), label.text);
        Assert.NotEqual(english, label.text);
        Assert.Equal(0.8f, label.transform.localScale.x, 3);
    }

    [Fact]
    public void InputHelperPressesOnceThenRepeatsForTheListenedDeviceOnly()
    {
        MenuTests.Boot();
        var helper = new GameObject("slot").AddComponent<GUIInputHelper>();
        helper.SetExclusiveInput(Inputs[1]); // the arrows keyboard
        Engine.Frames(1);
        Engine.Press(KeyCode.S); // the other keyboard's Down
        Assert.False(helper.DownPressed);
        EngineHost.HoldKey(KeyCode.DownArrow);
        Engine.Frames(1);
        Assert.True(helper.DownPressed);
        var repeats = new List<int>();
        for (int f = 1; f <= 90; f++) { Engine.Frames(1); Assert.False(helper.DownPressed); if (helper.DownRepeat) repeats.Add(f); }
        EngineHost.ReleaseKey(KeyCode.DownArrow);
        Assert.InRange(repeats[0], 59, 62);         // after firstRepeatTime
        Assert.InRange(repeats[1] - repeats[0], 11, 14); // then every nextRepeatTime
    }

    class Receiver : MonoBehaviour { public int clicks; void OnClicked() { clicks++; } }

    [Fact]
    public void ButtonClicksAreDroppedWhileInputIsBlockedOrAFadeRuns()
    {
        MenuTests.Boot();
        var target = new GameObject("target").AddComponent<Receiver>();
        var go = new GameObject("btn");
        go.AddComponent<BoxCollider>();
        var item = go.AddComponent<tk2dUIItem>();
        item.sendMessageTarget = go; item.SendMessageOnClickMethodName = "OnBtnClick";
        var btn = go.AddComponent<GUIButtonDispatcher>();
        btn.target = target.gameObject; btn.onClickMethod = "OnClicked";
        Engine.Frames(1);
        Assert.False(go.GetComponent<BoxCollider>().enabled); // a touch-only button on a PC
        GUIState.IsAllInputBlocked = true; btn.SimulateClick();
        GUIState.IsAllInputBlocked = false; GUIState.IsTransitioning = true; btn.SimulateClick();
        GUIState.IsTransitioning = false;
        Assert.Equal(0, target.clicks);
        btn.SimulateClick();
        Assert.Equal(1, target.clicks);
    }
}
