/*
 * Loading screen for the scene named in the static LevelName, which must be set before this object
 * starts. Start blocks all GUI input and starts the dot animation and the additive load. It
 * removes the menu audio object when entering a gameplay level and shows a bonus icon for Level07
 * or Level08.
 */
using System.Text;

using UnityEngine;
using System.Collections;

public class TempLoadAsync : MonoBehaviour {
	public static string LevelName;
    public tk2dTextMesh animatedLoadingTxt;
	public GameObject bonusEX1Icon;
	public GameObject bonusEX2Icon;
	// Use this for initialization
	void Start () {
        GUIState.IsAllInputBlocked = true;
        StartCoroutine(AnimateLoadingText());
		StartCoroutine(LoadAsync ());
		if(LevelName.StartsWith("Level") && LevelName != "LevelSelectScreen" && AudioPlayerMenus.Instance != null)
			Destroy(AudioPlayerMenus.Instance.gameObject);
		if(LevelName == "Level07")
			bonusEX1Icon.SetActive(true);
		else if(LevelName == "Level08")
			bonusEX2Icon.SetActive (true);
	}
	
	IEnumerator LoadAsync() {

		float totalWait = 0;
		// Frees unused assets and runs a garbage collection, each followed by one frame, before
		// starting the load. totalWait only feeds the log line.
		Resources.UnloadUnusedAssets();
		yield return null;
		totalWait += Time.deltaTime;
		System.GC.Collect ();
		yield return null;
		totalWait += Time.deltaTime;
		AsyncOperation async = Application.LoadLevelAdditiveAsync(LevelName);
		while(!async.isDone){
			yield return null;
			totalWait += Time.deltaTime;
		}
		Debug.Log("Total Wait: " + totalWait);
		// Destroying this object stops both coroutines. GUIState.IsAllInputBlocked is left set.
		DestroyObject(gameObject);
	}
	
	IEnumerator AnimateLoadingText ()
    {
        var dotsCount = 0;
        var sb = new StringBuilder(4);
        while (true)
        {
            yield return new WaitForSeconds(.2f);

            sb.Length = 0;

            for (var i = 0; i < dotsCount; ++i)
            {
                sb.Append('.');
            }
            animatedLoadingTxt.text = sb.ToString();
            animatedLoadingTxt.Commit();

            // Shows 0 to 4 dots in turn, each for 0.2 seconds: "", ".", "..", "...", "....", then
            // empty again.
            dotsCount = dotsCount < 4 ? dotsCount + 1 : 0;
        }
    }
}
