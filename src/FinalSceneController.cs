/*
 * Plays the ending cutscene as seven acts. Each act's FinalAction entries are chosen from the
 * characters in the four player slots. Start copies the session's slots into enum_player1..4
 * through FillPlayers, then runs FinalEvent. FinalEvent alternates between an Ato method, which
 * clears and refills the shared list_actions, and ExecuteActions, which drains that list from the
 * front, showing each action, typing its localized text quad by quad, waiting and fading. Each Ato
 * call must therefore come directly before its ExecuteActions. After the last act it grants
 * achievements, character and Elite unlocks in each slot's save data, then FinalAction loads the
 * save scene, which goes on to the credits.
 */
using UnityEngine;
using GalbeLor.Tools.Localization;
using System.Collections;
using System.Collections.Generic;

public class FinalSceneController : MonoBehaviour
{
    /// <summary>
    /// Values must equal the characterID that FillPlayers casts from. UnlockCharacters also walks
    /// the numeric range from Jurandir to Miguel, so this order matters. NONE (0) marks an empty
    /// slot.
    /// </summary>
    public enum PLAYERS
    {
        NONE = 0,
        Jurandir = 1,
        Izzy = 2,
        Bruno = 3,
        Evandro = 4,
        Sadiv66 = 5,
        Jurandira = 6,
        Bebba = 7,
        Bruna = 8,
        Evandra = 9,
        Daniel = 10,
        Miguel = 11
    };

    /// <summary>
    /// Found in Start and null when the scene has no GameSession. In that case the slot fields keep
    /// their inspector values.
    /// </summary>
    private GameSession gs_gameSession;

    /// <summary>
    /// Applied only when b_startTest is set at Start.
    /// </summary>
    public Language l_language = Language.Portuguese;

    /// <summary>
    /// Update clears this on the first frame, so it only affects Start.
    /// </summary>
    public bool b_startTest;
    /// <summary>
    /// Inspector defaults for slots 1 to 4. FillPlayers overwrites only slots whose state is
    /// InGame, so other slots keep what was set here.
    /// </summary>
    public PLAYERS enum_player1;
    public PLAYERS enum_player2;
    public PLAYERS enum_player3;
    public PLAYERS enum_player4;

    [Header("Setup")]
    public AudioClip bgm_ending;
    public tk2dSprite spr_fadeObj;
    public tk2dTextMesh txt_text;
    /// <summary>
    /// Captured in Start from txt_text. WriteCoroutine writes nothing unless both this and
    /// meshFilter are non-null.
    /// </summary>
    private Mesh mesh;
    private MeshFilter meshFilter;
    /// <summary>
    /// Seconds waited after each glyph quad is revealed.
    /// </summary>
    public float f_textTime;

    /// <summary>
    /// Shared queue. An Ato method fills it and ExecuteActions empties it by removing entry 0 each
    /// step.
    /// </summary>
    public List<FinalAction> list_actions = new List<FinalAction>();

    [Header("Orbes")]
    public FinalAction fa_orbes;

    [Header("Inicial")]
    public FinalAction fa_iniMasc;
    public FinalAction fa_iniFem;
    public FinalAction fa_iniBackers;
    public FinalAction fa_iniSadiv66;

    [Header("Dialogos")]
    public FinalAction fa_leftRef;
    public FinalAction fa_rightRef;
    public FinalAction fa_dialog1;
    public FinalAction fa_dialog2;
    public FinalAction fa_dialog3;
    public FinalAction fa_dialog4;

    [Header("Intermediario")]
    public FinalAction fa_intJurandirJurandira;
    public FinalAction fa_intIzzyBebba;
    public FinalAction fa_intEvandroEvandra;
    public FinalAction fa_intBrunoBruna;
    public FinalAction fa_intBackers;
    public FinalAction fa_intSadiv66;

    [Header("Orbes 2")]
    public FinalAction fa_orbes2;

    [Header("Epilogos")]
    public FinalAction fa_epiJurandir;
    public FinalAction fa_epiIzzy;
    public FinalAction fa_epiBruno;
    public FinalAction fa_epiEvandro;
    public FinalAction fa_epiJurandirCasal;
    public FinalAction fa_epiIzzyCasal;
    public FinalAction fa_epiBrunoCasal;
    public FinalAction fa_epiEvandroCasal;
    public FinalAction fa_epiBackers;
    public FinalAction fa_epiSadiv66;

    [Header("Final")]
    public FinalAction fa_finalStreet;
    public FinalAction fa_finalAll;

    [Header("Unlock Panel")]
    public GameObject unlockPanel;
    public tk2dTextMesh unlockTxt;

    private void Start()
    {

        gs_gameSession = FindObjectOfType<GameSession>();

        if (txt_text != null)
        {
            txt_text.text = string.Empty;
            meshFilter = txt_text.gameObject.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                mesh = meshFilter.sharedMesh;
            }
        }

        if (b_startTest)
        {
            LocalizationTool.InitWithLanguage(l_language);
        }

        // Must run before FinalEvent, because every act's content and the player count depend on
        // these fields.
        FillPlayers();

        StartCoroutine(FinalEvent());
    }

    private void Update()
    {
        if (b_startTest)
        {
            b_startTest = false;
        }
    }

    private IEnumerator FinalEvent()
    {
        // With all four slots NONE (for example no GameSession and no inspector players), the
        // cutscene and all unlocks are skipped.
        if (GetTotalPlayers() == 0)
        {
            FinalAction();
            yield break;
        }

        if (list_actions == null)
        {
            list_actions = new List<FinalAction>();
        }

        //First Part

        //Act 1
        Ato1();
        // start = true makes this first act fade in over 3 seconds and start the ending music.
        yield return StartCoroutine(ExecuteActions(list_actions, true));

        //Act 2
        Ato2();
        yield return StartCoroutine(ExecuteActions(list_actions));

        //Act 3
        Ato3();
        yield return StartCoroutine(ExecuteActions(list_actions));

        //Act 4
        Ato4();
        yield return StartCoroutine(ExecuteActions(list_actions));

        //Second Part

        //Act 5
        Ato5();
        yield return StartCoroutine(ExecuteActions(list_actions));

        //Act 6
        Ato6();
        yield return StartCoroutine(ExecuteActions(list_actions));

        //Act 7
        Ato7();
        // final = true makes the closing fade take 2 seconds and fade the music out with it.
        yield return StartCoroutine(ExecuteActions(list_actions, false, true));

        // Runs before UnlockCharacters, which is where the completed campaign is recorded in save
        // data.
        UnlockAchievements();

        // Each unlock message stays up for 3 seconds, followed by a 1.2 second gap before the next
        // message or the scene change.
        if (UnlockCharacters())
        {
            unlockTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_ENDING_CHAR_UNLOCK);
            unlockTxt.Commit();
            unlockPanel.SetActive(true);
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            yield return new WaitForSeconds(3f);
            unlockPanel.SetActive(false);
            yield return new WaitForSeconds(1.2f);
        }

        if (UnlockElite())
        {
            unlockTxt.text = LocalizationTool.GetText(LocalizedTextID.IDS_ENDING_ELITE_UNLOCK);
            unlockTxt.Commit();
            unlockPanel.SetActive(true);
            AudioPlayerMenus.Instance.PlaySelectedSfx();
            yield return new WaitForSeconds(3f);
            unlockPanel.SetActive(false);
            yield return new WaitForSeconds(1.2f);
        }


        // Reached both after the full sequence and, through the early return, when there are no
        // players.
        FinalAction();

        yield return null;
    }

    /// <summary>
    /// Consumes actions destructively: entry 0 is shown, typed, held for f_showTime, then removed,
    /// until the list is empty. Only the first entry fades the screen in and only the last entry
    /// fades it out. A null entry ends the act at once and leaves the remaining entries in the list
    /// until the next Ato clears it.
    /// </summary>
    private IEnumerator ExecuteActions(List<FinalAction> actions, bool start = false, bool final = false)
    {
        if (actions == null)
        {
            yield break;
        }

        if (actions.Count == 0)
        {
            yield break;
        }

        FinalAction action = null;
        float currentTime = 0;
        bool firstCall = true;
        FinalAction lastAction = null;

        while (actions.Count > 0)
        {
            action = actions[0];
            if (action == null)
            {
                yield break;
            }

            // The previous action is hidden only once the next is being shown, so they swap in the
            // same frame. The act's last action is instead hidden after its closing fade.
            if (lastAction != null)
            {
                lastAction.Show(false);
            }

            action.Show(true);

            if (action.b_dialog)
            {
                action.PlayAnimation();
            }

            //Open Animation
            if (firstCall)
            {
                if (action.b_dialog)
                {
                    action.PlayAnimation();
                }

                firstCall = false;
                float fade = 1;
                if (start)
                {
                    fade = 3f;
                    AudioPlayerMenus.Instance.PlayBGM(bgm_ending, true);
                    AudioPlayerMenus.Instance.sourceBGM.volume = 0;
                    // The music starts at volume 0 and fades up over fade - 0.2 seconds, which is
                    // 2.8 seconds when fade is 3.
                    StartCoroutine(FadeInAudioRoutine(AudioPlayerMenus.Instance.sourceBGM, fade - .2f));
                }
                yield return GUIState.QuickFadeInScreen(spr_fadeObj, fade);

            }
            //Start Write Dialog
            if (txt_text != null)
            {
                txt_text.text = string.Empty;
                // WriteCoroutine returns only after the last glyph's delay, so the show time below
                // starts counting after the text is complete.
                string text = LocalizationTool.GetText(action.GetStringID());
                yield return StartCoroutine(WriteCoroutine(text));
            }

            //Delay
            currentTime = action.f_showTime;
            while (currentTime > 0)
            {
                currentTime -= Time.deltaTime;
                yield return null;
            }


            //Close Animation
            if (actions.Count == 1)
            {
                float fade = 1;
                if (final)
                {
                    fade = 2f;
                    StartCoroutine(FadeOutAudioRoutine(AudioPlayerMenus.Instance.sourceBGM, fade - .2f));
                }
                yield return GUIState.QuickFadeOutScreen(spr_fadeObj, fade);
                action.Show(false);
            }

            lastAction = action;
            // Removing from the front is what advances the loop. When the loop exits, the list is
            // empty.
            actions.RemoveAt(0);

            yield return null;
        }

        // Clears the text so the next act starts blank.
        if (txt_text != null)
        {
            txt_text.text = string.Empty;
        }

        yield return null;
    }

    /// <summary>
    /// Act 1 is always the single orbes action. FinalEvent runs it with start = true.
    /// </summary>
    public void Ato1()
    {
        if (list_actions == null)
        {
            list_actions = new List<FinalAction>();
        }
        list_actions.Clear();
        list_actions.Add(fa_orbes);
    }

    /// <summary>
    /// Adds each intro group at most once, in this order: male core cast, female cast,
    /// Miguel/Daniel, Sadiv66. For example, slots Izzy and Bebba give [fa_iniMasc, fa_iniFem].
    /// </summary>
    public void Ato2()
    {
        if (list_actions == null)
        {
            list_actions = new List<FinalAction>();
        }
        list_actions.Clear();

        if (CheckPlayer(PLAYERS.Jurandir) || CheckPlayer(PLAYERS.Izzy) || CheckPlayer(PLAYERS.Evandro) || CheckPlayer(PLAYERS.Bruno))
        {
            list_actions.Add(fa_iniMasc);
        }

        if (CheckPlayer(PLAYERS.Jurandira) || CheckPlayer(PLAYERS.Bebba) || CheckPlayer(PLAYERS.Evandra) || CheckPlayer(PLAYERS.Bruna))
        {
            list_actions.Add(fa_iniFem);
        }

        if (CheckPlayer(PLAYERS.Miguel) || CheckPlayer(PLAYERS.Daniel))
        {
            list_actions.Add(fa_iniBackers);
        }

        if (CheckPlayer(PLAYERS.Sadiv66))
        {
            list_actions.Add(fa_iniSadiv66);
        }
    }

    /// <summary>
    /// Always queues all four dialog actions. How many players there are decides only which side
    /// template and animation each one gets. Example with slots Izzy, Bruno, NONE, NONE: dialog1 =
    /// "02_Izzy" and dialog2 = "02_Bruno", so the two-player branch alternates left Izzy, right
    /// Bruno, left Izzy, right Bruno.
    /// </summary>
    public void Ato3()
    {
        if (list_actions == null)
        {
            list_actions = new List<FinalAction>();
        }
        list_actions.Clear();

        string dialog1 = GetDialogAnimName();
        string dialog2 = GetDialogAnimName(dialog1);
        string dialog3 = GetDialogAnimName(dialog1, dialog2);
        // Once every occupied slot has been ignored, the result is just "02_". The same happens if
        // two slots hold the same character, since the ignored name matches both.
        string dialog4 = GetDialogAnimName(dialog1, dialog2, dialog3);

        // With three players, dialog1's speaker talks twice. A count above 4 cannot occur, and 0
        // never reaches this method, so one branch is always taken.
        if (GetTotalPlayers() == 1)
        {
            SetDilogAction(fa_leftRef, fa_dialog1, dialog1);
            SetDilogAction(fa_leftRef, fa_dialog2, dialog1);
            SetDilogAction(fa_leftRef, fa_dialog3, dialog1);
            SetDilogAction(fa_leftRef, fa_dialog4, dialog1);
        }
        else if (GetTotalPlayers() == 2)
        {
            SetDilogAction(fa_leftRef, fa_dialog1, dialog1);
            SetDilogAction(fa_rightRef, fa_dialog2, dialog2);
            SetDilogAction(fa_leftRef, fa_dialog3, dialog1);
            SetDilogAction(fa_rightRef, fa_dialog4, dialog2);
        }
        else if (GetTotalPlayers() == 3)
        {
            SetDilogAction(fa_leftRef, fa_dialog1, dialog1);
            SetDilogAction(fa_rightRef, fa_dialog2, dialog2);
            SetDilogAction(fa_leftRef, fa_dialog3, dialog3);
            SetDilogAction(fa_rightRef, fa_dialog4, dialog1);
        }
        else if (GetTotalPlayers() == 4)
        {
            SetDilogAction(fa_leftRef, fa_dialog1, dialog1);
            SetDilogAction(fa_rightRef, fa_dialog2, dialog2);
            SetDilogAction(fa_leftRef, fa_dialog3, dialog3);
            SetDilogAction(fa_rightRef, fa_dialog4, dialog4);
        }

        list_actions.Add(fa_dialog1);
        list_actions.Add(fa_dialog2);
        list_actions.Add(fa_dialog3);
        list_actions.Add(fa_dialog4);
    }

    /// <summary>
    /// Pairs each male character with his female counterpart, so a single intermediate scene covers
    /// either or both being present.
    /// </summary>
    public void Ato4()
    {
        if (list_actions == null)
        {
            list_actions = new List<FinalAction>();
        }
        list_actions.Clear();

        if (CheckPlayer(PLAYERS.Jurandir) || CheckPlayer(PLAYERS.Jurandira))
        {
            list_actions.Add(fa_intJurandirJurandira);
        }

        if (CheckPlayer(PLAYERS.Izzy) || CheckPlayer(PLAYERS.Bebba))
        {
            list_actions.Add(fa_intIzzyBebba);
        }

        if (CheckPlayer(PLAYERS.Evandro) || CheckPlayer(PLAYERS.Evandra))
        {
            list_actions.Add(fa_intEvandroEvandra);
        }

        if (CheckPlayer(PLAYERS.Bruno) || CheckPlayer(PLAYERS.Bruna))
        {
            list_actions.Add(fa_intBrunoBruna);
        }

        if (CheckPlayer(PLAYERS.Miguel) || CheckPlayer(PLAYERS.Daniel))
        {
            list_actions.Add(fa_intBackers);
        }

        if (CheckPlayer(PLAYERS.Sadiv66))
        {
            list_actions.Add(fa_intSadiv66);
        }
    }

    public void Ato5()
    {
        if (list_actions == null)
        {
            list_actions = new List<FinalAction>();
        }
        list_actions.Clear();
        list_actions.Add(fa_orbes2);
    }

    /// <summary>
    /// For each pair, the "Casal" epilogue is chosen whenever the female character is present, even
    /// if the male is not. The solo epilogue is used only when the male is present alone. For
    /// example, Jurandira alone gives fa_epiJurandirCasal.
    /// </summary>
    public void Ato6()
    {
        if (list_actions == null)
        {
            list_actions = new List<FinalAction>();
        }
        list_actions.Clear();

        if (CheckPlayer(PLAYERS.Jurandira))
        {
            list_actions.Add(fa_epiJurandirCasal);
        }
        else if (CheckPlayer(PLAYERS.Jurandir))
        {
            list_actions.Add(fa_epiJurandir);
        }

        if (CheckPlayer(PLAYERS.Bebba))
        {
            list_actions.Add(fa_epiIzzyCasal);
        }
        else if (CheckPlayer(PLAYERS.Izzy))
        {
            list_actions.Add(fa_epiIzzy);
        }

        if (CheckPlayer(PLAYERS.Evandra))
        {
            list_actions.Add(fa_epiEvandroCasal);
        }
        else if (CheckPlayer(PLAYERS.Evandro))
        {
            list_actions.Add(fa_epiEvandro);
        }

        if (CheckPlayer(PLAYERS.Bruna))
        {
            list_actions.Add(fa_epiBrunoCasal);
        }
        else if (CheckPlayer(PLAYERS.Bruno))
        {
            list_actions.Add(fa_epiBruno);
        }

        if (CheckPlayer(PLAYERS.Miguel) || CheckPlayer(PLAYERS.Daniel))
        {
            list_actions.Add(fa_epiBackers);
        }

        if (CheckPlayer(PLAYERS.Sadiv66))
        {
            list_actions.Add(fa_epiSadiv66);
        }
    }

    /// <summary>
    /// Exactly one entry is queued. fa_finalStreet is used only when every occupied slot holds
    /// Jurandir, Izzy, Bruno or Evandro. Any other character selects fa_finalAll.
    /// </summary>
    public void Ato7()
    {
        if (list_actions == null)
        {
            list_actions = new List<FinalAction>();
        }
        list_actions.Clear();

        if (CheckPlayer(PLAYERS.Jurandira) || CheckPlayer(PLAYERS.Bebba) || CheckPlayer(PLAYERS.Evandra) || CheckPlayer(PLAYERS.Bruna) || CheckPlayer(PLAYERS.Daniel) || CheckPlayer(PLAYERS.Miguel) || CheckPlayer(PLAYERS.Sadiv66))
        {
            list_actions.Add(fa_finalAll);
        }
        else
        {
            list_actions.Add(fa_finalStreet);
        }
    }


    /// <summary>
    /// Loop index i maps to enum_player(i + 1). GetPlayer(i) is dereferenced without a null check
    /// for all four slots, and characterID is cast directly, so it must be one of the PLAYERS
    /// values.
    /// </summary>
    public void FillPlayers()
    {
        if (gs_gameSession == null)
        {
            return;
        }

        for (int i = 0; i < 4; ++i)
        {
            if (PlayerSlot.PlayableState.InGame == gs_gameSession.GetPlayer(i).SlotState)
            {
                switch (i)
                {
                    case 0:
                        enum_player1 = (PLAYERS)gs_gameSession.GetPlayer(i).ChosenCharacter.characterID;
                        break;
                    case 1:
                        enum_player2 = (PLAYERS)gs_gameSession.GetPlayer(i).ChosenCharacter.characterID;
                        break;
                    case 2:
                        enum_player3 = (PLAYERS)gs_gameSession.GetPlayer(i).ChosenCharacter.characterID;
                        break;
                    case 3:
                        enum_player4 = (PLAYERS)gs_gameSession.GetPlayer(i).ChosenCharacter.characterID;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Counts occupied slots, not distinct characters, so two slots with the same character count
    /// as 2.
    /// </summary>
    public int GetTotalPlayers()
    {
        int result = 0;
        if (enum_player1 != PLAYERS.NONE)
        {
            result++;
        }
        if (enum_player2 != PLAYERS.NONE)
        {
            result++;
        }
        if (enum_player3 != PLAYERS.NONE)
        {
            result++;
        }
        if (enum_player4 != PLAYERS.NONE)
        {
            result++;
        }

        return result;
    }

    /// <summary>
    /// Continue data and XP are written only offline. The scene change happens in both modes, with
    /// NextLevel telling the save screen to go to "Credits" afterwards.
    /// </summary>
    public void FinalAction()
    {
        if (!GameState.isOnline)
        {
            SaveData saveData = PlatformEnvironment.GetAppOwnerSaveData();

            // Sets up the next run as new game plus from Level1.
            saveData.GetContinueData().SetNewGamePlus(true);
            saveData.GetContinueData().SetCurStage(GameState.Level.Level1);

            // Raises the difficulty by one enum step, but only while it is below ELITE, so ELITE
            // stays ELITE.
            if(saveData.GetContinueData().SelectedDifficulty < GameState.Game_Difficulty.ELITE)
            {
                saveData.GetContinueData().SetSelectedDifficulty(saveData.GetContinueData().SelectedDifficulty + 1);
            }

            for (int i = 0; i < 4; ++i)
            {
                // Only the slot whose assigned input is the app owner's input writes its player
                // data and total score into the owner's save.
                if (gs_gameSession != null && PlatformEnvironment.GetAppOwnerInput() == gs_gameSession.GetPlayer(i).AssignedInput)
                {
                    saveData.GetContinueData().UpdateFromPlayer(gs_gameSession.GetPlayer(i));
                    saveData.AmountXP = gs_gameSession.GetPlayer(i).TotalScore;
                }
            }
        }

        SaveScreenController.NextLevel = "Credits";

        PhotonNetwork.LoadLevel("SaveGameScene");
    }

    public bool CheckPlayer(PLAYERS player)
    {
        bool result = false;
        if (enum_player1 == player || enum_player2 == player || enum_player3 == player || enum_player4 == player)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Copies the side template's object list reference and sprite animator into target and sets
    /// its clip name. Does nothing if either action is null or the name is empty. Names from
    /// GetDialogAnimName always start with "02_", so they are never empty.
    /// </summary>
    public void SetDilogAction(FinalAction sideRef, FinalAction target, string anim)
    {
        if (sideRef == null || target == null || string.IsNullOrEmpty(anim))
        {
            return;
        }

        target.list_objects = sideRef.list_objects;
        target.sprAnim_anim = sideRef.sprAnim_anim;
        target.str_anim = anim;
    }

    /// <summary>
    /// Returns "02_" plus the enum name of the first occupied slot, in slot order, whose "02_" name
    /// matches none of the ignore arguments. If none qualifies it returns only "02_". Clip names
    /// therefore have to match the PLAYERS member names. Example with slots NONE, Bruna, Izzy, NONE
    /// and ignore1 "02_Bruna": slot 1 is skipped as NONE, slot 2 is ignored, and the result is
    /// "02_Izzy".
    /// </summary>
    public string GetDialogAnimName(string ignore1 = "", string ignore2 = "", string ignore3 = "")
    {
        string result = "02_";

        string player1Anim = "02_" + enum_player1.ToString();
        string player2Anim = "02_" + enum_player2.ToString();
        string player3Anim = "02_" + enum_player3.ToString();
        string player4Anim = "02_" + enum_player4.ToString();

        if (enum_player1 != PLAYERS.NONE && player1Anim != ignore1 && player1Anim != ignore2 && player1Anim != ignore3)
        {
            result += enum_player1.ToString();
        }
        else if (enum_player2 != PLAYERS.NONE && player2Anim != ignore1 && player2Anim != ignore2 && player2Anim != ignore3)
        {
            result += enum_player2.ToString();
        }
        else if (enum_player3 != PLAYERS.NONE && player3Anim != ignore1 && player3Anim != ignore2 && player3Anim != ignore3)
        {
            result += enum_player3.ToString();
        }
        else if (enum_player4 != PLAYERS.NONE && player4Anim != ignore1 && player4Anim != ignore2 && player4Anim != ignore3)
        {
            result += enum_player4.ToString();
        }

        return result;
    }


    /// <summary>
    /// Typewriter effect. It sets the full text, collapses every glyph quad to the origin, then
    /// restores one quad (four vertices) per f_textTime.
    /// </summary>
    private IEnumerator WriteCoroutine(string dialog)
    {
        if (txt_text == null || meshFilter == null || mesh == null)
        {
            yield break;
        }

        txt_text.text = dialog;
        // The renderer is hidden while the new text's mesh is still unmodified and re-enabled only
        // after every quad is zeroed, so the full line is never drawn before the reveal starts.
        txt_text.gameObject.GetComponent<MeshRenderer>().enabled = false;
        yield return null;
        // Re-reads the shared mesh one frame after the text change, and uses that mesh's vertices
        // from here on.
        mesh = meshFilter.sharedMesh;

        Vector3[] vertices = mesh.vertices;
        // Mesh.vertices returns a copy, so this is a separate untouched array that the restore
        // loop copies quads back from.
        Vector3[] verticesOriginal = mesh.vertices;

        int step = 4;

        //Reset All Text
        for (int i = 0; i < vertices.Length; i += step)
        {
            vertices[i] = vertices[i + 1] = vertices[i + 2] = vertices[i + 3] = Vector3.zero;
        }
        mesh.vertices = vertices;

        txt_text.gameObject.GetComponent<MeshRenderer>().enabled = true;

        //Write Text showing step by step
        for (int i = 0; i < (dialog.Length * step) + step && i + step <= vertices.Length; i += step)
        {
            vertices[i] = verticesOriginal[i];
            vertices[i + 1] = verticesOriginal[i + 1];
            vertices[i + 2] = verticesOriginal[i + 2];
            vertices[i + 3] = verticesOriginal[i + 3];
            // The modified array has to be assigned back to the mesh for the change to show,
            // because editing the copied array alone does not change the mesh.
            mesh.vertices = vertices;

            yield return new WaitForSeconds(f_textTime);
        }

        yield return null;
    }

    /// <summary>
    /// Raises the volume by VolumeBGM / aFadeTime per second, then snaps to VolumeBGM. With
    /// VolumeBGM 1 and 2.8 seconds, that is about 0.357 per second. A volume that is already at or
    /// above the preference skips the loop.
    /// </summary>
    private IEnumerator FadeInAudioRoutine(AudioSource aSource, float aFadeTime)
    {
        float maxVolume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeBGM;
        float fadeFactor = maxVolume / aFadeTime;

        while (aSource.volume < maxVolume)
        {
            yield return null;
            aSource.volume += fadeFactor * Time.deltaTime;
        }

        aSource.volume = maxVolume;
    }

    /// <summary>
    /// Lowers the volume at the same rate down to 0, pauses the music, then puts the volume back to
    /// the preference level so later playback is not silent.
    /// </summary>
    private IEnumerator FadeOutAudioRoutine(AudioSource aSource, float aFadeTime)
    {
        float maxVolume = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeBGM;
        float fadeFactor = maxVolume / aFadeTime;

        while (aSource.volume > 0)
        {
            yield return null;
            aSource.volume -= fadeFactor * Time.deltaTime;
        }

        aSource.volume = 0;
        AudioPlayerMenus.Instance.sourceBGM.Pause();
        AudioPlayerMenus.Instance.sourceBGM.volume = maxVolume;
    }


    /// <summary>
    /// For each occupied slot with save data, this first marks that character's campaign as
    /// completed, so the current run counts in the checks below. The four male core characters
    /// unlock their female counterpart. Returns true if anything became newly unlocked in any
    /// slot's save.
    /// </summary>
    private bool UnlockCharacters()
    {
        bool anyUnlock = false;

        int playerAmount = 4;
        FinalSceneController.PLAYERS[] statePlayers = new FinalSceneController.PLAYERS[playerAmount];
        statePlayers[0] = enum_player1;
        statePlayers[1] = enum_player2;
        statePlayers[2] = enum_player3;
        statePlayers[3] = enum_player4;

        for (int i = 0; i < playerAmount; i++)
        {
            if (statePlayers[i] != PLAYERS.NONE)
            {
                // Save data is looked up by the slot's player input, so each player's own save
                // receives their unlocks.
                SaveData saveData = PlatformEnvironment.GetSaveDataForPlayerInput(PlatformEnvironment.GetPlayerInput(i));

                if (saveData != null)
                {
                    int i_curCharaterID = (int)statePlayers[i];

                    saveData.MarkCharacterAsCompletedCampaign(i_curCharaterID);

                    FinalSceneController.PLAYERS femaleID = PLAYERS.NONE;

                    switch (statePlayers[i])
                    {
                        case PLAYERS.Jurandir:
                            femaleID = PLAYERS.Jurandira;
                            break;
                        case PLAYERS.Izzy:
                            femaleID = PLAYERS.Bebba;
                            break;
                        case PLAYERS.Bruno:
                            femaleID = PLAYERS.Bruna;
                            break;
                        case PLAYERS.Evandro:
                            femaleID = PLAYERS.Evandra;
                            break;
                        default:
                            break;
                    }

                    if (femaleID != PLAYERS.NONE && saveData.IsCharacterUnlocked((int)femaleID) == false)
                    {
                        saveData.UnlockCharacter((int)femaleID);
                        anyUnlock = true;
                    }

                    // Daniel and Miguel unlock together once ids 1 to 9, except Sadiv66 (5), have
                    // all completed the campaign. That is the eight core and female characters.
                    if (saveData.IsCharacterUnlocked((int)PLAYERS.Daniel) == false)
                    {
                        bool wasOwner = true;

                        for (int j = 1; j < (int)PLAYERS.Daniel; j++)
                        {
                            if (j == (int)PLAYERS.Sadiv66)
                            {
                                continue;
                            }

                            if (saveData.DidCharacterCompletedCampaign(j) == false)
                            {
                                wasOwner = false;
                                break;
                            }
                        }

                        if (wasOwner == true)
                        {
                            saveData.UnlockCharacter((int)PLAYERS.Daniel);
                            saveData.UnlockCharacter((int)PLAYERS.Miguel);
                            anyUnlock = true;
                        }
                    }

                    // Sadiv66 needs ids 1 to 11 except 5 completed, so Daniel and Miguel must also
                    // have finished a campaign. If the previous block unlocks them in this same
                    // pass, Sadiv66 therefore stays locked.
                    if (saveData.IsCharacterUnlocked((int)PLAYERS.Sadiv66) == false)
                    {
                        bool wasOwner = true;

                        for (int j = 1; j <= (int)PLAYERS.Miguel; j++)
                        {
                            if (j == (int)PLAYERS.Sadiv66)
                            {
                                continue;
                            }

                            if (saveData.DidCharacterCompletedCampaign(j) == false)
                            {
                                wasOwner = false;
                                break;
                            }
                        }

                        if (wasOwner == true)
                        {
                            saveData.UnlockCharacter((int)PLAYERS.Sadiv66);
                            anyUnlock = true;
                        }
                    }
                }
            }
        }

        return anyUnlock;
    }

    /// <summary>
    /// Only a HARD clear unlocks Elite. In an occupied slot whose save shows negative Elite
    /// progress, that progress is set to Level1. Saves that already have non-negative progress are
    /// left as they are.
    /// </summary>
    private bool UnlockElite()
    {
        bool anyUnlock = false;

        if (GameState.currentDifficulty == GameState.Game_Difficulty.HARD)
        {
            if (enum_player1 != PLAYERS.NONE)
            {
                SaveData saveDataP1 = PlatformEnvironment.GetSaveDataForPlayerInput(PlatformEnvironment.GetPlayerInput(0));

                if (saveDataP1 != null)
                {
                    if (saveDataP1.GetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE) < 0)
                    {
                        saveDataP1.SetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE, GameState.Level.Level1);
                        Debug.Log("P1 unlocked Elite");
                        anyUnlock = true;
                    }

                }
            }

            if (enum_player2 != PLAYERS.NONE)
            {
                SaveData saveDataP2 = PlatformEnvironment.GetSaveDataForPlayerInput(PlatformEnvironment.GetPlayerInput(1));

                if (saveDataP2 != null)
                {
                    if (saveDataP2.GetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE) < 0)
                    {
                        saveDataP2.SetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE, GameState.Level.Level1);
                        Debug.Log("P2 unlocked Elite");
                        anyUnlock = true;
                    }
                }
            }

            if (enum_player3 != PLAYERS.NONE)
            {
                SaveData saveDataP3 = PlatformEnvironment.GetSaveDataForPlayerInput(PlatformEnvironment.GetPlayerInput(2));

                if (saveDataP3 != null)
                {
                    if (saveDataP3.GetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE) < 0)
                    {
                        saveDataP3.SetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE, GameState.Level.Level1);
                        Debug.Log("P3 unlocked Elite");
                        anyUnlock = true;
                    }

                }
            }

            if (enum_player4 != PLAYERS.NONE)
            {
                SaveData saveDataP4 = PlatformEnvironment.GetSaveDataForPlayerInput(PlatformEnvironment.GetPlayerInput(3));

                if (saveDataP4 != null)
                {
                    if (saveDataP4.GetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE) < 0)
                    {
                        saveDataP4.SetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE, GameState.Level.Level1);
                        Debug.Log("P4 unlocked Elite");
                        anyUnlock = true;
                    }
                }
            }
        }

        return anyUnlock;
    }

    /// <summary>
    /// Nothing is awarded online. Difficulty, Sadiv66 and co-op achievements go to each occupied
    /// slot's player input. The super-move check reads only the app owner's continue data, but the
    /// award goes to every occupied slot.
    /// </summary>
    private void UnlockAchievements()
    {
        int playerAmount = 4;
        FinalSceneController.PLAYERS[] statePlayers = new FinalSceneController.PLAYERS[playerAmount];
        statePlayers[0] = enum_player1;
        statePlayers[1] = enum_player2;
        statePlayers[2] = enum_player3;
        statePlayers[3] = enum_player4;

        if (GameState.isOnline)
        {
            return;
        }

        if (PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().UsedSuper == false)
        {
            for (int i = 0; i < playerAmount; i++)
            {
                if (statePlayers[i] != PLAYERS.NONE)
                {
                    PlatformEnvironment.UnlockAchievement(GameAchievement.DidntUsedSuper, PlatformEnvironment.GetPlayerInput(i));
                }
            }
        }

        // On IZZY difficulty, only slots playing Izzy receive the award. The other difficulties
        // shown here award every occupied slot.
        if (GameState.currentDifficulty == GameState.Game_Difficulty.IZZY)
        {
            for (int i = 0; i < playerAmount; i++)
            {
                if (statePlayers[i] == PLAYERS.Izzy)
                {
                    PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedIzzyOnEasy, PlatformEnvironment.GetPlayerInput(i));
                }
            }
        }
        else if (GameState.currentDifficulty == GameState.Game_Difficulty.NORMAL)
        {
            for (int i = 0; i < playerAmount; i++)
            {
                if (statePlayers[i] != PLAYERS.NONE)
                {
                    PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedOnNormal, PlatformEnvironment.GetPlayerInput(i));
                }
            }
        }
        else if (GameState.currentDifficulty == GameState.Game_Difficulty.HARD)
        {
            for (int i = 0; i < playerAmount; i++)
            {
                if (statePlayers[i] != PLAYERS.NONE)
                {
                    PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedOnHard, PlatformEnvironment.GetPlayerInput(i));
                }
            }
        }
        else if (GameState.currentDifficulty == GameState.Game_Difficulty.ELITE)
        {
            for (int i = 0; i < playerAmount; i++)
            {
                if (statePlayers[i] != PLAYERS.NONE)
                {
                    PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedOnElite, PlatformEnvironment.GetPlayerInput(i));
                }
            }
        }

        for (int i = 0; i < playerAmount; i++)
        {
            if (statePlayers[i] == PLAYERS.Sadiv66)
            {
                PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWithSadiv66, PlatformEnvironment.GetPlayerInput(i));
            }
        }

        int amount = 0;
        for (int i = 0; i < playerAmount; i++)
        {
            if (statePlayers[i] != PLAYERS.NONE) amount++;
        }

        // Co-op and group achievements need at least two occupied slots. The four-character groups
        // can only be met with all four slots holding those exact characters.
        if (amount > 1)
        {
            for (int i = 0; i < playerAmount; i++)
            {
                if (statePlayers[i] != PLAYERS.NONE)
                {
                    PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWithCoOp, PlatformEnvironment.GetPlayerInput(i));
                }
            }

            if (CheckPlayer(PLAYERS.Jurandir) && CheckPlayer(PLAYERS.Izzy) && CheckPlayer(PLAYERS.Bruno) && CheckPlayer(PLAYERS.Evandro))
            {
                for (int i = 0; i < playerAmount; i++)
                {
                    if (statePlayers[i] != PLAYERS.NONE)
                    {
                        PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWith4Core, PlatformEnvironment.GetPlayerInput(i));
                    }
                }
            }

            if (CheckPlayer(PLAYERS.Jurandira) && CheckPlayer(PLAYERS.Bebba) && CheckPlayer(PLAYERS.Bruna) && CheckPlayer(PLAYERS.Evandra))
            {
                for (int i = 0; i < playerAmount; i++)
                {
                    if (statePlayers[i] != PLAYERS.NONE)
                    {
                        PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWith4Girls, PlatformEnvironment.GetPlayerInput(i));
                    }
                }
            }

            // Only the Miguel and Daniel slots receive the award, not other players in the party.
            if (CheckPlayer(PLAYERS.Miguel) && CheckPlayer(PLAYERS.Daniel))
            {
                for (int i = 0; i < playerAmount; i++)
                {
                    if (statePlayers[i] == PLAYERS.Miguel || statePlayers[i] == PLAYERS.Daniel)
                    {
                        PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWithBackers, PlatformEnvironment.GetPlayerInput(i));
                    }
                }
            }

            // Each pair check awards the same couple achievement to just the two pair members. A
            // party with two pairs requests it once per member of each pair.
            if (CheckPlayer(PLAYERS.Jurandir) && CheckPlayer(PLAYERS.Jurandira))
            {
                for (int i = 0; i < playerAmount; i++)
                {
                    if (statePlayers[i] == PLAYERS.Jurandir || statePlayers[i] == PLAYERS.Jurandira)
                    {
                        PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWithCouple, PlatformEnvironment.GetPlayerInput(i));
                    }
                }
            }

            if (CheckPlayer(PLAYERS.Izzy) && CheckPlayer(PLAYERS.Bebba))
            {
                for (int i = 0; i < playerAmount; i++)
                {
                    if (statePlayers[i] == PLAYERS.Izzy || statePlayers[i] == PLAYERS.Bebba)
                    {
                        PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWithCouple, PlatformEnvironment.GetPlayerInput(i));
                    }
                }
            }

            if (CheckPlayer(PLAYERS.Bruno) && CheckPlayer(PLAYERS.Bruna))
            {
                for (int i = 0; i < playerAmount; i++)
                {
                    if (statePlayers[i] == PLAYERS.Bruno || statePlayers[i] == PLAYERS.Bruna)
                    {
                        PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWithCouple, PlatformEnvironment.GetPlayerInput(i));
                    }
                }
            }

            if (CheckPlayer(PLAYERS.Evandro) && CheckPlayer(PLAYERS.Evandra))
            {
                for (int i = 0; i < playerAmount; i++)
                {
                    if (statePlayers[i] == PLAYERS.Evandro || statePlayers[i] == PLAYERS.Evandra)
                    {
                        PlatformEnvironment.UnlockAchievement(GameAchievement.FinishedWithCouple, PlatformEnvironment.GetPlayerInput(i));
                    }
                }
            }
        }
    }

}
