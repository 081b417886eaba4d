/*
 * Keeps the beta key in PlayerPrefs, checks it against the server and opens the game. ValidateKey
 * posts the key with the device identifier, reports (success, KeyState) through a callback and
 * stores the returned player ID. AllowGameAccess then passes that ID and the saved key to the
 * session, so ValidateKey and SaveKey must both run before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using GalbeLor.Tools.Localization;

public class BetaAccessController : MonoBehaviour
{
    public BetaSession betaSession;

    /// <summary>
    /// Set by ValidateKey and read by AllowGameAccess; int.TryParse leaves it 0 when the server's
    /// player ID is not a whole number.
    /// </summary>
    private int pID;


    public bool HaveInsertedKey()
    {
        return PlayerPrefs.HasKey (betaSession.betaData.keyName);
    }


    public void SaveKey(string aKey)
    {
        PlayerPrefs.SetString (betaSession.betaData.keyName, aKey);
    }


    public string LoadKey()
    {
        return PlayerPrefs.GetString (betaSession.betaData.keyName);
    }


    public IEnumerator ValidateKey(string aKey, Action<bool,BetaData.KeyState> aResponseHandler)
    {
        WWWForm form = new WWWForm();

        form.AddField (betaSession.betaData.fieldKey, aKey);
        form.AddField (betaSession.betaData.fieldIdentifier, SystemInfo.deviceUniqueIdentifier);

        using (WWW request = new WWW(betaSession.betaData.domain + betaSession.betaData.requestPage, form))
        {
            while (!request.isDone) yield return null;

            if (request.error != null)
            {
                aResponseHandler(false, BetaData.KeyState.Unknown);
            }
            else
            {
                var json = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                var statusResponse = (string)json [betaSession.betaData.fieldStatus];
                // MiniJSON returns whole numbers as long, hence this cast; only 0 counts as
                // success in the callback.
                var errorResponse = (long)json [betaSession.betaData.fieldError];
                var playerID = (string)json [betaSession.betaData.fieldPlayerID];

                BetaData.KeyState statusVal = BetaData.KeyState.Unknown;
                // The status text must match a KeyState name exactly; any other text stays
                // Unknown.
                if (Enum.IsDefined(typeof(BetaData.KeyState),statusResponse))
                {
                    statusVal = (BetaData.KeyState)Enum.Parse(typeof(BetaData.KeyState),statusResponse);
                }

                int.TryParse(playerID, out pID);

                aResponseHandler(errorResponse == 0, statusVal);
            }
        }
    }


    public void AllowGameAccess()
    {
        this.betaSession.Init(this.LoadKey(), this.pID);
        PhotonNetwork.LoadLevel("LaunchGameScene");
    }
}
