/*
 * Drives a thrown broken-bottle shard. Start plays the break clip when authorized, loads both
 * powers from the inspector speeds and marks the shard airborne. Each unpaused frame,
 * MovimentationProcessor moves it along an arc and destroys the object once it falls back to its
 * ground line.
 */
using UnityEngine;

public class BottleBrokenGlass : DynamicObject
{
	[HeaderAttribute("Setup")]

	public tk2dSpriteAnimator sprAnim_animation;

	public string str_brokenAnim;

	[HeaderAttribute("Drop")]
	
	public float f_gravity;
	
	public float f_xSpeed;
	public float f_xSpeedMin;
	public float f_xSpeedDrag;

	public float f_ySpeed;
	
	protected float f_currentXPower;
	protected float f_currentYPower;

	void Start()
	{
		if(sprAnim_animation != null &&
		   AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animation,str_brokenAnim,true))
		{
			sprAnim_animation.PlayFromFrame(sprAnim_animation.GetClipByName(str_brokenAnim),0);
		}
		
		f_currentXPower = f_xSpeed;
		f_currentYPower = f_ySpeed;
		
		InAir = true;
	}
	
	void Update()
	{
		if(StageController.IsGamePaused ||
		   StageController.SpecialInAction)
		{
			return;
		}
		
		MovimentationProcessor();
	}
	
	protected override void MovimentationProcessor()
	{
		if(InAir)
		{
			Vector2 v2_nextSpeed = new Vector2();
		
			float f_backgroundXSpeed = 0.0f;

			// Horizontal power decays by the drag each frame but is clamped at f_xSpeedMin, so the
			// shard keeps drifting sideways while airborne.
			f_currentXPower -= f_xSpeedDrag * Time.deltaTime;
			if(f_currentXPower < f_xSpeedMin)
			{
				f_currentXPower = f_xSpeedMin;
			}

			f_backgroundXSpeed = f_currentXPower;
			if(!OrientationIsRight)
			{
				f_backgroundXSpeed = -f_backgroundXSpeed;
			}
			
			v2_nextSpeed.x = f_backgroundXSpeed;
			
			float f_backgroundYSpeed = 0.0f;
			
			if(f_currentYPower > 0.0f)
			{
				float f_previewedYPower = f_currentYPower;
				f_currentYPower -= Mathf.Abs(f_gravity) * Time.deltaTime;
				// Rise speed is the mean of the power before and after this frame's gravity step;
				// with power 10, gravity 20 and a 0.1 s frame, power becomes 8 and speed 9.
				f_backgroundYSpeed = (f_previewedYPower + Mathf.Abs(f_currentYPower))/2.0f;
			}
			else
			{
				f_currentYPower = 0.0f;
				// Once the upward power is spent, gravity accumulates onto the stored speed, which
				// gives the falling half of the arc.
				f_backgroundYSpeed = GetCurrentSpeed().y + (-Mathf.Abs(f_gravity)) * Time.deltaTime;
			}
			
			v2_nextSpeed.y = f_backgroundYSpeed;
		
			SetCurrentSpeed(v2_nextSpeed);
		}
		
		transform.Translate(GetCurrentSpeed() * Time.deltaTime);
		
		if(InAir)
		{
			// The power check keeps the shard from being destroyed on its first frame, while it
			// still sits on its ground line.
			if(transform.position.y <= GetGroundReference().y &&
		   		f_currentYPower <= 0.0f)
			{
				DestroyObject(this.gameObject);
			}
			
			SetGroundReference(transform.position.x,GetGroundReference().y);
		}
		else
		{
			SetGroundReference(transform.position);
		}
	}
}
