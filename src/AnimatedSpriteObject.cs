/*
 * Caches its sprite, animator and renderer components. When an owner is assigned, it can also
 * register itself with that owner and follow the owner's pause and resume events.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
[RequireComponent(typeof(tk2dSpriteAnimator))]
[RequireComponent(typeof(MeshRenderer))]
public class AnimatedSpriteObject : MonoBehaviour {
	[HideInInspector]
	public tk2dSprite sprite; //Reference to the sprite.
	
	[HideInInspector]
	public tk2dSpriteAnimator animation;
	
	[HideInInspector]
	public MeshRenderer renderer;

	public DynamicLevelObject Owner;
	public bool SetOwner = true;
	public bool CheckGamePaused = true;
	
	void Awake () 
	{
		sprite = GetComponent<tk2dSprite>();
		animation = GetComponent<tk2dSpriteAnimator>();
		renderer = GetComponent<MeshRenderer>();

		// Without an owner the components are still cached, but no registration or pause handling
		// takes place.
		if(Owner == null)
		{
			return;
		}
		
		if(SetOwner)
		{
			Owner.SetAnimatedSprite(this);
		}

		if(CheckGamePaused)
		{
			Owner.OnPause  += PauseAnimation;
			Owner.OnResume += ResumeAnimation;
		}
	}

	private void PauseAnimation()  
	{ 
		animation.Pause();  
	}

	private void ResumeAnimation() 
	{ 
		animation.Resume(); 
	}

	/// <summary>
	/// Restarts the named clip from frame 0 only when AuthorizeAnimation allows it, and returns
	/// whether it played.
	/// </summary>
	public bool TryPlayAnimation(string animationName)
	{
		if(AuthorizeAnimation.AuthorizePlayAnimation(animation, animationName, false))
		{
			animation.PlayFromFrame(animation.GetClipByName(animationName), 0);
			return true;
		}
		return false;
	}
}
