/*
 * Runs the opening screen: it plays the music, fills four character name labels in the current
 * language and waits for the player. An action press while input is unblocked, a Start press, or a
 * touch on touch-capable platforms blocks input and starts a fade to black that also lowers the
 * music. When the fade ends, the title screen is loaded through Photon.
 */
using UnityEngine;
using System.Collections;
using Platform;
using GalbeLor.Tools.Localization;

public class OpeningController : MonoBehaviour {
    public AudioClip bgm;

    Platform.MasterInput m_masterInput;
    Platform.IPlatformInput m_input;

    public tk2dSprite fadeObj;

    public tk2dTextMesh[] charNames;

    private float countTime;

    void Awake()
    {
        // Clears the input block so presses in this scene are accepted, then gets the master input
        // that Update polls every frame.
        GUIState.IsAllInputBlocked = false;
        m_masterInput = PlatformEnvironment.GetMasterInput();
        m_masterInput.GenerateCommonKeyInputEvents(true);
    }

	void Start () {
        AudioPlayerMenus.Instance.PlayBGM(bgm, false);

        // Label i shows character i + 1, in Portuguese when that is the current language and in
        // English otherwise; charNames needs at least four entries.
        charNames[0].text = LocalizationTool.CurrentLanguage == Language.Portuguese ? PlayableCharacterList.GetCharacter(1).charName_PTB : PlayableCharacterList.GetCharacter(1).charName_ENG;
        charNames[1].text = LocalizationTool.CurrentLanguage == Language.Portuguese ? PlayableCharacterList.GetCharacter(2).charName_PTB : PlayableCharacterList.GetCharacter(2).charName_ENG;
        charNames[2].text = LocalizationTool.CurrentLanguage == Language.Portuguese ? PlayableCharacterList.GetCharacter(3).charName_PTB : PlayableCharacterList.GetCharacter(3).charName_ENG;
        charNames[3].text = LocalizationTool.CurrentLanguage == Language.Portuguese ? PlayableCharacterList.GetCharacter(4).charName_PTB : PlayableCharacterList.GetCharacter(4).charName_ENG;
    }

    void Update()
    {
        countTime += Time.deltaTime;
        m_masterInput.UpdatePressingInputs();
        // The action press counts only while input is unblocked, but the Start press is checked
        // whatever the state of the block flag.
        if((!GUIState.IsAllInputBlocked && m_masterInput.GUIActionPress(ref m_input)) || m_masterInput.StartPress(ref m_input))
        {
            GUIState.IsAllInputBlocked = true;
            StartCoroutine(FadeNextScene());
        }
    }

    void OnTouchScreen()
    {
        if (PlatformEnvironment.SupportsTouchGUI && !GUIState.IsAllInputBlocked)
        {
            GUIState.IsAllInputBlocked = true;
            StartCoroutine(FadeNextScene());
        }
    }

    void NextScene()
    {
        GUIState.IsAllInputBlocked = true;
        PhotonNetwork.LoadLevel("TitleScreen");
    }

    private IEnumerator FadeNextScene()
    {
        // An ActionListManager must exist in the scene, because the result of FindObjectOfType is
        // used directly.
        FindObjectOfType<ActionListManager>().KillAllLists();
        AudioPlayerMenus audioPlayer = AudioPlayerMenus.Instance;

        fadeObj.gameObject.SetActive(true);

        // Each frame the music drops by 0.2 and the overlay's alpha rises by 0.2 until one of them
        // reaches its limit; starting from volume 1 and alpha 0, that takes about five frames.
        while (audioPlayer.BGMVolume > 0 && fadeObj.color.a < 1.0f)
        {
            audioPlayer.BGMVolume -= 0.2f;
            fadeObj.color = new Color(0, 0, 0, fadeObj.color.a + 0.2f);
            yield return null;
        }

        // The loop can stop on the volume check before the overlay is opaque, so alpha is forced
        // to 1 and the music is stopped before the scene loads.
        fadeObj.color = new Color(0, 0, 0, 1);
        audioPlayer.StopBGM();

        NextScene();
    }
}
