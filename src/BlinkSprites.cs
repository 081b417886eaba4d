/*
 * While blinking is on, flips the alpha of every listed sprite between 1 and 0 each f_blinkTime
 * seconds. It forces the sprites to alpha 1 whenever the stage is paused or a special is in
 * action.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlinkSprites : MonoBehaviour {
	
	public float f_blinkTime;
	float f_currentBlinkTime;
	bool b_show;
	bool b_inAction;
	
	[Header("Setup")]
	public List<tk2dSprite> list_sprites = new List<tk2dSprite>();
	
	
	public void StartBlink()
	{
		// Restarts the countdown only when blinking is not already on, so repeated calls keep the
		// current rhythm.
		if(!b_inAction)
		{
			f_currentBlinkTime = f_blinkTime;
		}
		b_inAction = true;
	}
	
	public void StopBlink()
	{
		// The sprites keep whatever alpha the last toggle gave them.
		b_inAction = false;	
	}
	
	void Update () {

		if(!b_inAction)
		{
			return;
		}

		if(StageController.IsGamePaused || StageController.SpecialInAction)
		{
			b_show = true;
			foreach (tk2dSprite sprite in list_sprites)
			{
				if(sprite != null)
				{
					Color c = sprite.color;
					c.a = 1;
					sprite.color = c;
				}
			}	
			return;
			}
		
		if(f_currentBlinkTime > 0)
		{
			f_currentBlinkTime -= Time.deltaTime;
			if(f_currentBlinkTime <= 0) {
				f_currentBlinkTime = f_blinkTime;				
				b_show = !b_show;
								
				foreach (tk2dSprite sprite in list_sprites)
				{
					if(sprite != null)
					{
						Color c = sprite.color;
						c.a = 1;
						if(!b_show)
							c.a = 0;
						sprite.color = c;
					}
				}
			}
		}
		else
		{			
			// Reached only when f_blinkTime is zero or negative, because the countdown is always
			// reset to it; the sprites then stay fully visible.
			b_show = true;
			foreach (tk2dSprite sprite in list_sprites)
			{
				if(sprite != null)
				{
					Color c = sprite.color;
					c.a = 1;
					sprite.color = c;
				}
			}
			return;
		}
	}
}
