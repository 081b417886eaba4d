/*
 * Flashes a sprite to a target color for f_blinkTime seconds each time the linked PlayerController
 * raises RECEIVE_HIT, then restores the color the sprite had at Start.
 */
using UnityEngine;

public class ChangeHitColor : MonoBehaviour {

  [Header("Setup")]
  public PlayerController controller_player;
  public tk2dSprite spr_target;
	public Color color_targetColor;
	/// <summary>
	/// Stays white if no sprite is set; otherwise it is captured once in Start, so the restore
	/// overwrites any color change made to the sprite later.
	/// </summary>
	private Color color_baseColor = Color.white;
	public float f_blinkTime = 0.075f;

	//Privates
	private float f_currentTime = 0;

	// Use this for initialization
	void Start () {
	  if(spr_target != null){
			color_baseColor = spr_target.color;
		}
    if(controller_player != null){
      controller_player.RECEIVE_HIT += ReceiveHit;
    }
  }
  
  // Update is called once per frame
  void Update () {
		// For example, 0.075 s at 60 fps lasts about five frames before the base color comes back.
		if(f_currentTime > 0){
			f_currentTime -= Time.deltaTime;
			if(f_currentTime <= 0){
				f_currentTime = 0;
				if(spr_target != null){
					spr_target.color = color_baseColor;
				}
			}
		}
  }

  public void ReceiveHit(PlayerController first,PlayerController second){
    // A new hit restarts the full blink time; it does not add to the time left.
    f_currentTime = f_blinkTime;
    if(spr_target != null){
      spr_target.color = color_targetColor;
    }
  }

}
