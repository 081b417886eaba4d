/*
 * Static helpers for tk2d sprites: one decides whether a named clip may start on an animator, and
 * the other looks up a sprite definition by name.
 */
using UnityEngine;

public class AuthorizeAnimation {
	public AuthorizeAnimation() {}
	
	/// <summary>
	/// A different clip gives true if the animator knows its name. The same clip gives true only
	/// when its current frame lies outside the clip's frame range and the call is not locked. A
	/// null animator gives false.
	/// </summary>
	public static bool AuthorizePlayAnimation(tk2dSpriteAnimator animator , string animationName , bool lockedAnimation = false) {
		bool ret = false;
		if(animator == null)
		    return false;
		
		if(animator.CurrentClip != null) {
		    bool playingSameClip = (animator.CurrentClip.name == animationName)?true:false;
			
			if(playingSameClip == true) { //esta tocando mesma animacao
				ret = false;
				if( (animator.CurrentFrame < 0) || (animator.CurrentFrame >= animator.CurrentClip.frames.Length) ) { //entre animacoes
					if(lockedAnimation == false) {
						ret = true;	
					}
				}
		    } else if(animator.GetClipIdByName(animationName) != -1) {
		        ret = true;
		    }
		} else if(animator.GetClipIdByName(animationName) != -1) {
			ret = true;
		}
		
		return ret;
	}
	
	public static tk2dSpriteDefinition GetSpriteDefinition(tk2dSpriteCollectionData data , string name) {
  		// A null collection or an empty name gives null without a lookup.
  		if(data == null || string.IsNullOrEmpty(name))
		    return null;
		
		tk2dSpriteDefinition retDefinition = data.GetSpriteDefinition(name);
		
		return retDefinition;
	}
	
}
