/*
 * Sets up a dialog test scene with up to four inspector-assigned player controllers. Awake joins
 * them into a GameSession for the chosen Level and locks their input. StartTest and ChangeLanguage
 * then start a level's dialog or switch the language. Each frame, Update compares the Players
 * array with the controllers last joined, so swapping one in the inspector drops the old player
 * from its slot and joins the new one. The language starts from LocalizationTool.CurrentLanguage,
 * and the on-screen label follows every change.
 */
using UnityEngine;
using UnityEngine.UI;

using GalbeLor.Tools.Localization;

public class DialogsTestSceneController : MonoBehaviour
{
    public GameState.Level Level;
    public GameObject[]     EventTargets;

    private GameSession     m_gameSession;

    public GameObject       CameraPorra;
    public DialogBox        Dialog;

	private Language        _currentLanguage;
    public Text             LanguageLabel;

    public NormalPlayerController[] Players = new NormalPlayerController[4];
	private NormalPlayerController[] _currentPlayers = new NormalPlayerController[4];

	void Awake()
    {
		// All four slots are created even when empty. Only those with a Players entry join, each
		// taking input i, the first connected controller and the character named by that
		// controller's i_characterID.
		PlayerSlot[] slots = new PlayerSlot[4];
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i] = new PlayerSlot(i, true);
			if (Players[i] != null)
			{
				PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer(i);
				slots[i].JoinGame(PlayableCharacterList.GetCharacter(Players[i].i_characterID), PlatformEnvironment.GetPlayerInput(i));
				slots[i].CreateVisibleSprite(Players[i]);
				_currentPlayers[i] = Players[i];
				_currentPlayers[i].GetPlayerInput().InputLocked(true);
			}
		}

        // The session is created only after every slot has been filled, then initialized for the
        // inspector's Level.
        m_gameSession = GameSession.Create(slots);
        m_gameSession.InitGameSession(Level);

		_currentLanguage = LocalizationTool.CurrentLanguage;
		LocalizationTool.InitWithLanguage(_currentLanguage);
        UpdateLanguageLabel();
    }

    void Start ()
    {
        CameraPorra.SetActive(true);
    }

	void Update()
	{
		for (int i = 0; i < 4; ++i)
		{
			// This is a reference comparison. Once the entries differ, the old occupant is removed
			// from the global list and dropped from its session slot, then the new one is joined
			// the same way Awake does it.
			if (_currentPlayers[i] != Players[i])
			{
				if (_currentPlayers[i] != null) { _currentPlayers[i].RemovePlayerInGlobalList(); m_gameSession.GetPlayer(i).DropFromGame(); }
				if (Players[i] != null)
				{
					PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer(i);
					m_gameSession.GetPlayer(i).JoinGame(PlayableCharacterList.GetCharacter(Players[i].i_characterID), PlatformEnvironment.GetPlayerInput(i));
					m_gameSession.GetPlayer(i).CreateVisibleSprite(Players[i]);
					_currentPlayers[i] = Players[i];
					_currentPlayers[i].GetPlayerInput().InputLocked(true);
				}
			}
		}
	}

    // Methods must be public in order to attach to a button UnityEvent
    public void StartTest(int level)
    {
        // level is zero-based and the file name is one-based, e.g. level 2 loads
        // "Dialogs/DialogsLevel03" and sends Interact to EventTargets[2].
        Dialog.SetDialogFile("Dialogs/DialogsLevel0" + (level+1));
        EventTargets[level].SendMessage("Interact");
    }

    public void ChangeLanguage()
    {
        // Only Portuguese and English toggle; any other current language is kept but still
        // re-initialized below.
        switch (_currentLanguage)
        {
        case Language.Portuguese:   _currentLanguage = Language.English; break;
        case Language.English:      _currentLanguage = Language.Portuguese; break;
        }

		LocalizationTool.InitWithLanguage(_currentLanguage);
        UpdateLanguageLabel();
    }

    private void UpdateLanguageLabel()
    {
        // Any language other than these two leaves the label text unchanged.
        switch (_currentLanguage)
        {
        case Language.English:      LanguageLabel.text = "ENGLISH"; break;
        case Language.Portuguese:   LanguageLabel.text = "PORTUGUÊS"; break;
        }
    }
}
