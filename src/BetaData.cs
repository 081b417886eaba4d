/*
 * Inspector-set settings for the key check: server address and pages, the PlayerPrefs key name,
 * the form and JSON field names, and the KeyState result codes.
 */
using UnityEngine;

public class BetaData : MonoBehaviour
{
    public enum KeyState
    {
        Unknown,
        Valid,
        Invalid,
        AlreadyInUse,
    }

    #region HEAD

    public string domain;

    public string requestPage;

    public string endSessionRequestPage;

    public string keyName;

    public string fieldIdentifier;

    public string fieldKey;

    public string fieldPlayerID;

    public string fieldStatus;

    public string fieldError;

    public string fieldErrorMsg;

    #endregion
}
