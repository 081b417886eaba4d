/*
 * Each Update, shows str_pre followed by the target's CurrentLife and commits the text; it skips
 * if either reference is unset.
 */
using UnityEngine;

public class Life : MonoBehaviour {
	public PlayerController controller_target;
	public tk2dTextMesh txt_life;
	public string str_pre;

	void Update () {
		if(controller_target == null || txt_life == null)
			return;

		txt_life.text = str_pre + controller_target.CurrentLife;
		txt_life.Commit();
    }
}
