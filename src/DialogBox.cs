/*
 * Shows a level's dialog as a text box that types itself out. OnTriggered records which characters
 * are in game and shows the box; after that, GetText(id) starts RunDialog for that scene.
 * RunDialog uses FindAndGetText to pick one entry for each dialog id, splits text that is too tall
 * into pages, and waits for each page to finish. WriteCoroutine reveals a page glyph by glyph.
 * Meanwhile each GUI action press, read in MovimentationProcessor, runs the current DoTextAction
 * step: speed up, show all, then end. _characterInPlayers and _lastCharacter are shared state that
 * rotates which player speaks, and OnEndText is raised once every id has been shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GalbeLor.Tools.Localization;
using System;

public class DialogBox : DynamicLevelObject
{
    /// <summary>
    /// This is compared with the bounds' y extent, which is half the height, so a page may be at
    /// most 39 units tall.
    /// </summary>
    const float maxSize = 19.5f;

    public tk2dTextMesh Text;
    private string _textToWrite;
    public float WriteSpeed;
    /// <summary>
    /// Seconds between revealed glyphs for the current page. It is reset from WriteSpeed for each
    /// dialog id and cut to a twentieth on speed-up.
    /// </summary>
    private float _writeSpeed;
    /// <summary>
    /// Number of in-game players minus one, used as the index into a scene's conditions; for
    /// example, two players give 1.
    /// </summary>
    private int _playersActives;
    /// <summary>
    /// True while a page is shown. RunDialog waits on it, and only WriteEnded, FinishDialog or an
    /// empty text clear it.
    /// </summary>
    private bool _isWorking;
    private int _chosedType;
    /// <summary>
    /// Character ID of the current speaker, kept so the still clip can be played when writing ends.
    /// </summary>
    private int _lastId;
    private Mesh mesh;
    private MeshFilter meshFilter;
    public tk2dSpriteAnimation SpriteAnimation;
    public tk2dSprite PlayerHeadSprite;
    public tk2dSpriteAnimator PlayerHeadAnimation;
    public tk2dSprite EnemyHeadSprite;
    public tk2dSpriteAnimator EnemyHeadAnimation;
    /// <summary>
    /// Character IDs of the in-game players in slot order, filled by OnTriggered.
    /// </summary>
    private List<int> _characterInPlayers;
    /// <summary>
    /// Step run by the next press: SpeedupText, then WriteFulltext, then WriteEnded. It is null
    /// when no page is active.
    /// </summary>
    private System.Action DoTextAction;
    public event SimpleEvent OnEndText;

    [Header("Dialog Box")]
    public GameObject PlayerBox;
    public GameObject EnemyBox;

    public string DialogFile = "Dialogs/DialogsLevel01";

    private DialogData _dialogsInfo;
    private Dictionary<int, List<DialogData.DialogInfo>> _dialogsByID;
    /// <summary>
    /// Index into _characterInPlayers of the player due to speak next, wrapped by
    /// IncrementLastCharacter.
    /// </summary>
    private int _lastCharacter;
    void Awake()
    {
        Text.text = string.Empty;

        meshFilter = Text.gameObject.GetComponent<MeshFilter>();
        DoTextAction = null;

        _writeSpeed = WriteSpeed;
        // The box starts hidden until OnTriggered.
        ChangeVisibility(false);
        _dialogsInfo = Resources.Load<DialogData>(DialogFile);
    }

    void Start()
    {
        GetGameSession();
    }

    protected override void OnTriggered()
    {
        // Starts at -1 so that after the loop it holds the player count minus one.
        _playersActives = -1;

        _characterInPlayers = new List<int>();

        if (gameSession == null)
        {
            GetGameSession();
        }

        for (int i = 0; i < 4; i++)
        {
            if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
            {
                _characterInPlayers.Add(gameSession.GetPlayer(i).PlayerController.i_characterID);
                _playersActives++;
            }
        }

        ChangeVisibility(true);
    }

    public void GetText(int id)
    {
        StartCoroutine(RunDialog(id));
    }

    public void SetDialogFile(string file)
    {
        // Loading is skipped when the file name is unchanged.
        if (DialogFile.Equals(file)) return;

        DialogFile = file;
        _dialogsInfo = Resources.Load<DialogData>(file);
    }

    void SeparateDialogsByIDs(int sceneID)
    {
        // Groups the entries of the condition for the current player count by their id, keeping
        // file order within each group.
        _dialogsByID = new Dictionary<int, List<DialogData.DialogInfo>>();

        List<DialogData.DialogInfo> scene = _dialogsInfo.Scenes[sceneID].conditions[_playersActives].dialogs;

        for (int i = 0; i < scene.Count; i++)
        {
            if (!_dialogsByID.ContainsKey(scene[i].id))
            {
                _dialogsByID.Add(scene[i].id, new List<DialogData.DialogInfo>());
            }

            _dialogsByID[scene[i].id].Add(scene[i]);
        }
    }

    IEnumerator RunDialog(int id)
    {
        _chosedType = 0;
        _lastCharacter = 0;

        SeparateDialogsByIDs(id);

        // With more than one player, a first player whose character ID is 5 does not speak first;
        // the rotation starts at the next player.
        if (_characterInPlayers.Count > 1 && _characterInPlayers[_lastCharacter] == 5)
        {
            IncrementLastCharacter();
        }

        int i = 0;
        // Each i is used directly as a dictionary key by FindAndGetText, so the ids in the
        // condition must run 0, 1, 2 and so on without gaps.
        while (i < _dialogsByID.Keys.Count)
        {
            _writeSpeed = WriteSpeed;
            _isWorking = true;

            _textToWrite = FindAndGetText(i);

            bool canWrite = GetHeightSize(_textToWrite) <= maxSize;

            if (!canWrite)
            {
                string fullText = _textToWrite;

                string usedText = string.Empty;

                // Each pass shows the part of fullText after usedText, clamped to fit, and waits
                // for that page to end before the next one. The loop stops once the pages add up
                // to the full text.
                while (!canWrite)
                {
                    _isWorking = true;

                    string _ctext = fullText;
                    _ctext = _ctext.Remove(0, usedText.Length);
                    Text.text = _ctext;

                    string tx = ClampTextByHeight(_ctext);

                    _textToWrite = tx;
                    usedText += tx;

                    Write();

                    if (fullText == usedText) canWrite = true;

                    while (_isWorking)
                    {
                        yield return null;
                    }
                }
            }
            else if (string.IsNullOrEmpty(_textToWrite))
            {
                // An entry with a negative referenceID gives empty text, which shows nothing and
                // moves straight to the next id.
                _isWorking = false;
            }
            else
            {
                Write();
            }

            // Waits until a press runs WriteEnded and clears _isWorking.
            while (_isWorking)
            {
                yield return null;
            }

            _chosedType = 0;
            i++;
        }
        
        FinishDialog();

        if (OnEndText != null)
        {
            OnEndText();
        }
    }

    /// <summary>
    /// Cuts the text from the end until it fits and ends on a space, so pages break between words.
    /// Text with no space to break on is cut by height alone, keeping at least one character.
    /// </summary>
    private string ClampTextByHeight(string remainingText)
    {
        float height = GetHeightSize(remainingText);

        if (height > maxSize)
        {
            int imod = 0;

            string text = remainingText.Substring(0, remainingText.Length - imod);

            // Height is measured before each cut, so the test sees the string one glyph longer
            // than text. The loop therefore ends at a prefix that ends in a space and whose
            // one-longer prefix fits.
            while (height > maxSize || (text.Length > 0 && text[text.Length - 1] != ' '))
            {
                height = GetHeightSize(text);
                imod++;
                text = remainingText.Substring(0, remainingText.Length - imod);
            }

            // If no space fitted, glyphs are cut one at a time until the text fits or only one is
            // left.
            if (text.Length == 0)
            {
                imod = 0;
                text = remainingText;

                while (text.Length > 1 && GetHeightSize(text) > maxSize)
                {
                    imod++;
                    text = remainingText.Substring(0, remainingText.Length - imod);
                }
            }

            return text;
        }

        return remainingText;
    }

    /// <summary>
    /// Turns a Players bit mask into 1-based positions in Enum.GetValues order, which is by value:
    /// Juras is 1, Miguel 11 and Null 12. For example, mask 0x0005 gives [1, 3], and Null is added
    /// only when bits 0x0001 and 0x0400 are both set.
    /// </summary>
    List<int> GetPlayersOnMask(int mask)
    {
        List<int> chars = new List<int>();

        System.Array charactersInMask = Enum.GetValues(typeof(DialogData.Players));

        int i = 1;
        foreach (DialogData.Players character in charactersInMask)
        {
            if ((mask & (int) character) == (int) character)
            {
                chars.Add(i);
            }

            i++;
        }

        return chars;
    }

    /// <summary>
    /// Counts matches between mask positions and in-game character IDs; an ID held by two players
    /// counts twice.
    /// </summary>
    int GetNumberOfPlayersInMask(List<int> charactersInMask)
    {
        int playersInMask = 0;

        for (int i = 0; i < charactersInMask.Count; i++)
        {
            for (int j = 0; j < _characterInPlayers.Count; j++)
            {
                if (charactersInMask[i] == _characterInPlayers[j])
                {
                    playersInMask++;
                }
            }
        }

        return playersInMask;
    }

    /// <summary>
    /// Shows the player box for IDs below 50 and the enemy box otherwise, then plays clip
    /// "&lt;id&gt;_Talk" or "&lt;id&gt;_Still" from frame 0. It returns false when
    /// AuthorizeAnimation refuses the clip.
    /// </summary>
    public bool StartTalkTryPlayAnimation(bool isPlayer, int charId, bool isTalking)
    {
        PlayerBox.SetActive(charId < 50);
        EnemyBox.SetActive(charId >= 50);

        tk2dSpriteAnimator animator = isPlayer ? PlayerHeadAnimation : EnemyHeadAnimation;

        string clipname = charId + (isTalking ? "_Talk" : "_Still");

        if (AuthorizeAnimation.AuthorizePlayAnimation(animator, clipname, false))
        {
            animator.PlayFromFrame(animator.GetClipByName(clipname), 0);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks one entry from the group with this id and returns its localized text; a later match
    /// replaces an earlier one. A forced entry wins when any of its characters is in play. An entry
    /// whose mask equals the in-game set exactly also wins. Failing those, an entry naming the
    /// current rotation speaker is taken if nothing is chosen yet or if it covers more in-game
    /// players than the current pick.
    /// </summary>
    string FindAndGetText(int index)
    {
        List<DialogData.DialogInfo> listInfos = _dialogsByID[index];

        DialogData.DialogInfo info = null;

        int charactersCount = 0;
        bool isTheSame = false;
        int charID = 0;

        for (int i = 0; i < listInfos.Count; i++)
        {
            // Mask positions are rebuilt on every call and stored on the entry.
            listInfos[i].charactersInMask = GetPlayersOnMask(listInfos[i].charIds);

            if (listInfos[i].forceIfCharacterPresent)
            {
                for (int j = 0; j < listInfos[i].charactersInMask.Count; j++)
                {
                    if (CharactersInPlayContainsID(listInfos[i].charactersInMask[j]))
                    {
                        info = listInfos[i];
                        charactersCount = GetNumberOfPlayersInMask(listInfos[i].charactersInMask);
                        charID = info.charId;
                        
                        // If the forced line belongs to the player due to speak next, the rotation
                        // skips that player.
                        if (_characterInPlayers[_lastCharacter] == charID)
                        {
                            IncrementLastCharacter();
                        }

                        break;
                    }
                }
            }

            if (listInfos[i].charactersInMask.Count == _characterInPlayers.Count)
            {
                isTheSame = true;

                for (int j = 0; j < listInfos[i].charactersInMask.Count; j++)
                {
                    if (!CharactersInPlayContainsID(listInfos[i].charactersInMask[j]))
                    {
                        isTheSame = false;
                        break;
                    }
                }

                if (isTheSame)
                {
                    info = listInfos[i];
                    charID = info.charId;
                    charactersCount = listInfos[i].charactersInMask.Count;
                }
            }

            if (info == null || charactersCount < GetNumberOfPlayersInMask(listInfos[i].charactersInMask))
            {
                for (int j = 0; j < listInfos[i].charactersInMask.Count; j++)
                {
                    if (_characterInPlayers[_lastCharacter] == listInfos[i].charactersInMask[j])
                    {
                        info = listInfos[i];
                        charID = info.charId;
                        charactersCount = GetNumberOfPlayersInMask(listInfos[i].charactersInMask);
                    }
                }
            }
        }

        // Fallbacks: first an entry with no character mask, then the first entry of the group.
        if (info == null)
        {
            for (int i = 0; i < listInfos.Count; i++)
            {
                if (listInfos[i].charIds == 0)
                {
                    info = listInfos[i];
                    charID = info.charId;
                    break;
                }
            }
        }

        if (info == null)
        {
            info = listInfos[0];
            charID = info.charId;
        }

        // A negative referenceID yields empty text, and no speaker or animation is set.
        if (info.referenceID < 0) return string.Empty;

        // A charId of 0 or less gives the line to the player whose turn it is, and the rotation
        // moves on. For example, with players [3, 7] and _lastCharacter 1, character 7 speaks and
        // _lastCharacter wraps to 0.
        if (charID <= 0)
        {
            charID = _characterInPlayers[_lastCharacter];
            IncrementLastCharacter();
        }

        _lastId = charID;
        StartTalkTryPlayAnimation(charID < 50, charID, true);

        // referenceID is the position set by DialogInfo.FixID, passed as the localization key.
        return LocalizationTool.GetText((uint) info.referenceID);
    }

    /// <summary>
    /// Advances the speaker rotation, wrapping to 0 after the last in-game player.
    /// </summary>
    void IncrementLastCharacter()
    {
        _lastCharacter++;
        if (_lastCharacter >= _characterInPlayers.Count)
        {
            _lastCharacter = 0;
        }
    }

    bool CharactersInPlayContainsID(int id)
    {
        if (_characterInPlayers.Contains(id)) return true;

        return false;
    }

    protected override void MovimentationProcessor()
    {
        // Input is read only while a page is shown and the app is not constrained. The first
        // in-game player found pressing runs one step, so simultaneous presses count once per
        // call.
        if (!_isWorking || GUIState.IsAppConstrained) return;

        for (int i = 0; i < 4; i++)
        {
            if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
            {
                if (gameSession.GetPlayer(i).AssignedInput.GUIActionPress)
                {
                    if (DoTextAction != null) DoTextAction();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs the same step as a GUI press.
    /// </summary>
    public void DoSpeedUpAction()
    {
        if (DoTextAction != null) DoTextAction();
    }

    void SpeedupText()
    {
        // For example, a WriteSpeed of 0.05 becomes 0.0025 seconds per glyph; the next press shows
        // everything.
        _writeSpeed = WriteSpeed / 20.0f;
        DoTextAction = WriteFulltext;
    }

    void WriteFulltext()
    {
        Text.text = _textToWrite;
        StartTalkTryPlayAnimation(_lastId < 50, _lastId, false);
        // WriteCoroutine was started by name in Write, so it can be stopped by name here.
        StopCoroutine("WriteCoroutine");
        DoTextAction = WriteEnded;
    }

    /// <summary>
    /// Ends the page; RunDialog's wait on _isWorking returns and it moves on.
    /// </summary>
    void WriteEnded()
    {
        _isWorking = false;
        DoTextAction = null;
        StartTalkTryPlayAnimation(_lastId < 50, _lastId, false);
    }

    void Write()
    {
        StartCoroutine("WriteCoroutine");
    }

    float GetHeightSize(string text)
    {
        return Text.GetEstimatedMeshBoundsForString(text).extents.y;
    }

    IEnumerator WriteCoroutine()
    {
        // A press during the reveal now speeds it up.
        DoTextAction = SpeedupText;

        Text.text = _textToWrite;

        // The renderer stays off while the new mesh is hidden, and the mesh is read one frame
        // after the text is set.
        Text.gameObject.GetComponent<MeshRenderer>().enabled = false;

        yield return null;
        mesh = meshFilter.sharedMesh;

        // mesh.vertices returns a new array on each read, so verticesOriginal keeps the glyph
        // positions while vertices is edited.
        Vector3[] vertices = mesh.vertices;
        Vector3[] verticesOriginal = mesh.vertices;
        for (var i = 0; i < vertices.Length; i += 4)
        {
            // Each glyph is a quad of four vertices; setting all four to zero collapses it so
            // nothing shows.
            vertices[i] = vertices[i + 1] = vertices[i + 2] = vertices[i + 3] = Vector3.zero;
        }

        mesh.vertices = vertices;

        Text.gameObject.GetComponent<MeshRenderer>().enabled = true;

        // The extra 4 vertices go one quad past the text length; the loop stops at the end of the
        // mesh if it has fewer quads than that.
        for (int i = 0; i < _textToWrite.Length * 4 + 4 && i + 4 <= vertices.Length; i += 4)
        {
            vertices[i] = verticesOriginal[i];
            vertices[i + 1] = verticesOriginal[i + 1];
            vertices[i + 2] = verticesOriginal[i + 2];
            vertices[i + 3] = verticesOriginal[i + 3];

            mesh.vertices = vertices;

            // The reveal holds while the game is paused or a special is in action.
            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }

            yield return new WaitForSeconds(_writeSpeed);
        }

        while (StageController.IsGamePaused || StageController.SpecialInAction)
        {
            yield return null;
        }

        yield return null;

        StartTalkTryPlayAnimation(_lastId < 50, _lastId, false);
        // Writing is done, but _isWorking stays true, so the page waits for a press to run
        // WriteEnded.
        DoTextAction = WriteEnded;
    }

    public void FinishDialog()
    {
        _isWorking = false;
        ChangeVisibility(false);
    }

    protected override void ChangeVisibility(bool isVisible)
    {
        // The first child holds the box visuals and is toggled together with the base visibility.
        transform.GetChild(0).gameObject.SetActive(isVisible);
        base.ChangeVisibility(isVisible);
    }
}
