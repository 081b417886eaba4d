using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using GalbeLor.Tools.Localization;
using UnityEngine;
using Xunit;

// The start path: the beta-key gate (scene 0), the boot (LaunchGameScene: platform, language, load or create the
// save, then Splashes), the save task's error paths, and the string tables that LocalizationTool loads.
public class StartPathTests
{
    private static string SaveFile { get { return Application.dataPath + "/../SaveGame.dat"; } }

    // PlatformEnvironment builds its platform once per process; each boot gets a new one, as a new start of the game.
    private static void Boot(bool clearRunFolder)
    {
        Engine.Reset(clearRunFolder);
        Engine.NewPlatform();
        EngineHost.LoadScene("LaunchGameScene");
    }

    [Fact]
    public void FirstBootCreatesAndCommitsTheSaveThatASecondBootReadsBack()
    {
        Boot(true);
        Assert.True(Engine.RunUntilScene("Splashes"));
        Assert.Contains("Creating save data", Engine.Log);
        SaveData first = PlatformEnvironment.GetAppOwnerSaveData();
        Assert.Equal(1u, first.CurCommitVal);
        Assert.Equal(first.ToJsonData(), SaveData.FromBinaryData(File.ReadAllBytes(SaveFile)));

        // a language chosen later is committed and wins over the detected one on the next start
        first.GetPreferences().LanguageID = Language.Portuguese;
        PlatformEnvironment.CommitSaveData(PlatformEnvironment.GetAppOwnerInput());
        Engine.Frames(5);

        Boot(false);
        Assert.True(Engine.RunUntilScene("Splashes"));
        Assert.DoesNotContain("Creating save data", Engine.Log);
        SaveData second = PlatformEnvironment.GetAppOwnerSaveData();
        Assert.NotSame(first, second);
        Assert.Equal(first.ToJsonData(), second.ToJsonData());
        Assert.Equal(Language.Portuguese, LocalizationTool.CurrentLanguage);
    }

    // A failed load or save reaches LaunchGameGUI's dialog, which the app owner dismisses (Return) to go on.
    [Theory]
    [InlineData(false, LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_CORRUPTED, LocalizedTextID.IDS_SAVE_DATA_LOAD_ERROR_TITLE)]
    [InlineData(true, LocalizedTextID.IDS_SAVE_DATA_LOAD_GENERIC_ERROR, LocalizedTextID.IDS_SAVE_DATA_SAVE_ERROR_TITLE)]
    public void ALoadOrSaveFailureShowsTheDialog(bool unreadable, LocalizedTextID loadText, LocalizedTextID afterDismiss)
    {
        Engine.Reset(true);
        if (unreadable) Directory.CreateDirectory(SaveFile); // neither read nor written: GenericError
        else File.WriteAllText(SaveFile, "not a save");       // not SaveData's format: Corrupted
        try
        {
            Boot(false);
            LaunchGameGUI gui = Engine.Find<LaunchGameGUI>();
            // the dismiss button's click target, as the scene holds it
            gui.warningDialogDismissBtn.sendMessageTarget = gui.gameObject;
            gui.warningDialogDismissBtn.SendMessageOnClickMethodName = "OnDismissWarningDialog";
            for (int i = 0; i < 300 && !gui.warningDialogPanel.activeSelf; i++) Engine.Frames(1);
            Assert.True(gui.warningDialogPanel.activeSelf);
            Assert.Equal(LocalizationTool.GetText(loadText), gui.warningDialogPanelDescTxt.text);
            Engine.Frames(30);
            Assert.Equal("LaunchGameScene", EngineHost.ActiveSceneName); // it waits for the owner

            Engine.Press(KeyCode.Return);
            Engine.Frames(30);
            // a corrupted save is replaced by a new one; a save that cannot be written shows the save error
            Assert.Equal(LocalizationTool.GetText(afterDismiss), gui.warningDialogPanelTitleTxt.text);
            Assert.Equal(unreadable, gui.warningDialogPanel.activeSelf);
            if (!unreadable) Assert.Equal(1u, PlatformEnvironment.GetAppOwnerSaveData().CurCommitVal);
        }
        finally
        {
            if (Directory.Exists(SaveFile)) Directory.Delete(SaveFile);
        }
    }

    // A server on this machine's loopback that refuses every key (state "Invalid"), counting the requests.
    private sealed class RefusingServer : System.IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        public readonly string Url;
        public int Requests;

        public RefusingServer()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            new Thread(() =>
            {
                try
                {
                    for (int i = 0; i < 5; i++)
                    {
                        HttpListenerContext c = m_listener.GetContext();
                        Interlocked.Increment(ref Requests);
                        byte[] body = Encoding.UTF8.GetBytes("{\"status\":\"Invalid\",\"error\":0,\"pid\":\"7\"}");
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                }
                catch (System.Exception) { } // closed
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { m_listener.Close(); }
    }

    // The gate stays shut: a key that fails the 32-hex check is refused before any request, a key the server
    // refuses is not kept, and without a server or a connection it ends in its own views.
    [Theory]
    [InlineData("0123456789abcdef", true, true, "invalidKeyPanel", 0)]
    [InlineData("0123456789abcdef0123456789abcdeg", true, true, "invalidKeyPanel", 0)]
    [InlineData("0123456789abcdef0123456789ABCDEF", true, true, "invalidKeyPanel", 1)]
    [InlineData("0123456789abcdef0123456789ABCDEF", true, false, "genericErrorPanel", 0)]
    [InlineData("0123456789abcdef0123456789ABCDEF", false, true, "requiresInternetPanel", 0)]
    public void TheGateRefusesTheKey(string key, bool online, bool server, string panel, int requests)
    {
        using (RefusingServer refusing = new RefusingServer())
        {
            Engine.Start("BetaAccess", true);
            BetaData data = Engine.Find<BetaData>();
            // the gate's scene data: the server (empty in a blank scene) and the names of the fields
            if (server) { data.domain = refusing.Url; data.requestPage = "check"; }
            data.keyName = "betaKey"; data.fieldKey = "key"; data.fieldIdentifier = "uid";
            data.fieldStatus = "status"; data.fieldError = "error"; data.fieldPlayerID = "pid";
            Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            try
            {
                Engine.Frames(2);
                BetaAccessGUI gui = Engine.Find<BetaAccessGUI>();
                Assert.True(gui.welcomePanel.activeSelf);
                gui.keyInput.maxCharacterLength = 32; // the field's length in the scene (tk2d's default is 30)
                gui.keyInput.Text = key;
                Engine.Press(KeyCode.Return);
                for (int i = 0; i < 2500 && gui.validatingPanel.activeSelf; i++) { Engine.Frames(1); Thread.Sleep(4); }

                Assert.True(((GameObject)typeof(BetaAccessGUI).GetField(panel).GetValue(gui)).activeSelf);
                Assert.Equal(requests, refusing.Requests);
                Assert.False(PlayerPrefs.HasKey("betaKey"));
                Engine.Frames(30);
                Assert.Equal("BetaAccess", EngineHost.ActiveSceneName);
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }
    }

    [Theory]
    [InlineData(Language.English, "New Game")]
    [InlineData(Language.Portuguese, "Novo Jogo")]
    public void EachTableLoadsAndGivesTheTextOfAnId(Language language, string newGame)
    {
        LocalizationTool.InitWithLanguage(language);

        Assert.Equal(language, LocalizationTool.CurrentLanguage);
        Assert.Equal(System.Enum.GetValues(typeof(LocalizedTextID)).Length, LocalizationTool.Count);
        Assert.Equal(newGame, LocalizationTool.GetText(LocalizedTextID.IDS_MENU_NEW_GAME));
    }
}
