/*
 * Lazily created singleton holding the character roster. The first Get, GetCharacter or
 * GetCharacterIndex call made with no instance loads and instantiates the roster prefab from
 * Resources and keeps it across scene loads. Later calls search the same charList.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayableCharacterList : MonoBehaviour 
{
    private static PlayableCharacterList _instance = null;

    public List<PlayableCharacter> charList;

    /// <summary>
    /// The first instance to wake becomes _instance. Any later one destroys its whole GameObject,
    /// not just this component.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            return;
        }

        Destroy(this.gameObject);
    }

    private static PlayableCharacterList Create()
    {
        GameObject lChars = (GameObject) GameObject.Instantiate(Resources.Load <GameObject>("PlayableCharacters/PlayableCharacters"));
        DontDestroyOnLoad(lChars);
        // A prefab without the list (its art and data missing) gives an empty roster, so the save can still be made.
        if (_instance == null) lChars.AddComponent<PlayableCharacterList>().charList = new List<PlayableCharacter>();
        // Callers here ignore this return value and read _instance instead, which Awake sets when
        // the component wakes on an active object.
        return lChars.GetComponent<PlayableCharacterList>();
    }

    public static List<PlayableCharacter> Get()
    {

        if (_instance == null)
        {
            Create();
        }



        return _instance.charList;
    }

    public static PlayableCharacter GetCharacter(int aID)
    {
        if (_instance == null)
        {
            //Use Singleton
            Create();
        }



        // Linear search by characterID. The first match wins if IDs repeat, and null means no
        // match.
        for (int i = 0; i < _instance.charList.Count; i++)
        {
            if (_instance.charList[i].characterID == aID)
            {
                return _instance.charList[i];
            }
        }

        return null;
    }

    public static int GetCharacterIndex(int aID)
    {
        if (_instance == null)
        {
            //Use Singleton
            Create();
        }



        // Same search, returning the position in charList, or -1 when no character has the ID.
        for (int i = 0; i < _instance.charList.Count; i++)
        {
            if (_instance.charList[i].characterID == aID)
            {
                return i;
            }
        }

        return -1;
    }
}
