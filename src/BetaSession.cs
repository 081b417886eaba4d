using System.Collections;
using System.Collections.Generic;

using GalbeLor.Tools.Localization;

using UnityEngine;



// Sending and retrieving information of betatest sessions.
public class BetaSession : MonoBehaviour
{
    // Self instance of this class.
    private static BetaSession _instance;

    // Navigation domain and pages to ping sessions.
    public BetaData betaData;

    private string m_key;
    private bool m_shouldQuit;

	// The label which holds the game version.
	public tk2dTextMesh betaLabel;
	private tk2dCameraAnchor betaLabelAnchor;



	// Self-instantiate and do not destroy across loads.
	private void Awake()
	{
		// A second copy from a reloaded scene removes itself, so only the first instance pings and
		// reports quit.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		m_shouldQuit = false;

		DontDestroyOnLoad(gameObject);
	}

	// Stop pinging on app quit.
	private void OnApplicationQuit()
	{
		// Quitting from scene 0 skips the end-session request and exits at once; m_shouldQuit
		// makes the second quit call, from AppQuit, go through.
		if (!m_shouldQuit && Application.loadedLevel != 0)
		{
			m_shouldQuit = true;

			// AppQuit calls Application.Quit after the request, which re-enters here with
			// m_shouldQuit already true.
			StartCoroutine(AppQuit());

			// Cancel quit only once, the app quits after the request.
			Application.CancelQuit();
		}
	}

    /// <summary>
    /// The key is stored before the ping loop starts because every request form carries it.
    /// </summary>
    public void Init(string aKey, int pID)
    {
        m_key = aKey;
        StartCoroutine(PingAsActiveSession());

		// The player ID is shown in hexadecimal, e.g. 255 becomes "FF".
		betaLabel.text = string.Format(LocalizationTool.GetText(LocalizedTextID.IDS_TITLE_VER_INFO), "0.99.5") + "_" + pID.ToString("X");
		betaLabel.Commit();
		// Kept so each newly loaded scene can clone the anchor under its own camera.
		betaLabelAnchor = betaLabel.transform.parent.GetComponent<tk2dCameraAnchor>();
    }

    // Sets the session as active once in a while
    // and receives game and account information.
    private IEnumerator PingAsActiveSession()
    {
        // The form is built once and reused for every ping, so later changes to m_key are not
        // sent.
        WWWForm form = new WWWForm();
        form.AddField(betaData.fieldKey, m_key);
        form.AddField(betaData.fieldIdentifier, SystemInfo.deviceUniqueIdentifier);

        // The loop ends once quitting starts, but only after the current 180-second wait.
        while (!m_shouldQuit)
        {
            // Wait 3 minutes before pinging again.
            yield return new WaitForSeconds(180.0f);

            using (WWW request = new WWW(betaData.domain + betaData.requestPage, form))
            {
                while (!request.isDone)
                {
                    yield return null;
                }

                // Both fields are read by key, so a response missing either one throws and ends
                // the coroutine.
                Dictionary<string, object> json = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                string statusResponse = (string)json[betaData.fieldStatus];
                long errorResponse = (long)json[betaData.fieldError];

                // Parse the session status.
                BetaData.KeyState statusVal = BetaData.KeyState.Unknown;
                if (System.Enum.IsDefined(typeof(BetaData.KeyState), statusResponse))
                {
                    statusVal = (BetaData.KeyState)System.Enum.Parse(typeof(BetaData.KeyState), statusResponse);
                }
            }
        }
    }

    private IEnumerator AppQuit()
    {
        WWWForm form = new WWWForm();
        form.AddField(betaData.fieldKey, m_key);
        form.AddField(betaData.fieldIdentifier, SystemInfo.deviceUniqueIdentifier);

        using (WWW request = new WWW(betaData.domain + betaData.endSessionRequestPage, form))
        {
            while (!request.isDone)
            {
                yield return null;
            }
            Debug.Log("beta session ended");
        }

        Application.Quit();
    }

	private IEnumerator OnLevelWasLoaded(int level)
	{
		// The clone is made at once, but it is parented only after Camera.main exists.
		GameObject copy = Instantiate(betaLabelAnchor.gameObject) as GameObject;

		// Wait until the scene's main camera exists.
		while (Camera.main == null)
		{
			yield return null;
		}
		copy.transform.parent = Camera.main.transform;

		// Hide in title menus.
		copy.SetActive(level > 3);
	}
}
