using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A serializable set of steps run at the end of a scene: show or hide objects, play one animation,
/// optionally show a dialog, then wait f_showTime seconds.
/// </summary>
[Serializable]
public class FinalAction
{
    /// <summary>
    /// The GameObject to disable/enable depending where/when this FinalAction is used. Usually, this is set to the
    /// GameObject that contains the character or Object you want to involve this final action.
    /// </summary>
    public List<GameObject> list_objects;

    /// <summary>
    /// tk2dSpriteAnimator to play an animation from. This can be null if you're only using FinalAction to show/hide
    /// objects and show a dialog.
    /// </summary>
    public tk2dSpriteAnimator sprAnim_anim;
    
    // Animation names as they're specified in Unity
    //	- Note that these names may not match their real values in
    //	tk2d because Unity uses CamelNames and tk2d uses under_scores.
    //  So make sure you convert a CamelName into a under_score_name.
    public string str_anim;

    // Dialog Text string ID as it's written in xls file.
    // Dependent on this->b_dialog
    public string str_textId;
	
	// If true, show a dialog with the specified text (depends on this->str_textId)
	// If false, don't assume anything.
    public bool b_dialog;

    /// <summary>
    /// How much (seconds) to wait after playing the animation (this->str_anim) before executing the next method of
    /// the list of final actions.
    /// </summary>
	public float f_showTime = 2.0f;

    /// <summary>
    /// Changes the visibility of every GameObjects in this->list_objects.
    /// </summary>
    /// <param name="show">If true, this function will activate them. If false, they will be deactivated
    /// instead.</param>
    public void Show(bool show)
    {
        if (list_objects != null)
        {
            foreach (var obj in list_objects)
            {
                if (obj == null)
                    continue;

                obj.gameObject.SetActive(show);
            }
        }
        
        // The animator's own object is toggled too, so it need not be listed in list_objects to
        // become visible.
        if (sprAnim_anim != null)
            sprAnim_anim.gameObject.SetActive(show);
    }
    
    /// <summary>
    /// Starts playing this->str_anim on this->sprAnim_anim.
    /// </summary>
    public void PlayAnimation()
    {
        if (sprAnim_anim == null)
            return;

        if (string.IsNullOrEmpty(str_anim))
            return;

        // Restarts from frame 0 every time, even if the same clip is already playing.
        sprAnim_anim.PlayFromFrame(str_anim, 0);
    }

    /// <summary>
    /// Converts str_textId into the numeric value of its LocalizedTextID.
    /// </summary>
    public uint GetStringID()
    {
        // Matching ignores case. Enum.Parse throws if str_textId is null, empty or names no
        // LocalizedTextID value, so call this only when b_dialog is set.
        return Convert.ToUInt32(Enum.Parse(typeof(LocalizedTextID), str_textId, true));
    }
}
