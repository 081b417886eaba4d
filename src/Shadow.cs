/*
 * Scales and places a shadow sprite under a DynamicObject, shrinking it in steps as the object
 * moves away from its ground reference.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {

	[Header("Setup")]
	public DynamicObject dy_object;
	public tk2dSprite spr_shadow;
	private int i_sortingOrder;
	public bool b_changeOrderOnStart = true;

	[Header("Sizes")]
	public int i_steps = 12;
	public float f_maxDistance = 90f;
	public float f_minSize = .2f;
	public float f_maxSize = 1f;
	public Vector2 v2_displacement = Vector2.zero;

	public void Start() {
		if(spr_shadow != null && b_changeOrderOnStart)
		{
			spr_shadow.SortingOrder = -1000;
		}
	}
	
	/// <summary>
	/// Runs only when called; Unity does not invoke it by name.
	/// </summary>
	public void UpdateShadow() {
		if(dy_object == null || spr_shadow == null)
			return ;

		float distance = Mathf.Clamp((dy_object.GetGroundReference() - dy_object.GetTransformPosition()).magnitude,0,f_maxDistance);

		float stepSize = (f_maxDistance / i_steps);
		int distStep = (int) Mathf.Ceil(distance / stepSize);

		// Example with defaults: step size is 90/12 = 7.5; a distance of 20 gives step ceil(2.67)
		// = 3, so size = 0.2 + (0.8/12)·9 = 0.8. Distance 0 gives 1.0 and distance 90 gives 0.2.
		float size = Mathf.Clamp( f_minSize + (Mathf.Abs(f_maxSize - f_minSize) / i_steps) * (i_steps-distStep),f_minSize,f_maxSize );
		spr_shadow.scale = new Vector3(size, size, 1);

		Vector2 drive_disp = v2_displacement;
		// Mirrors the horizontal offset when the object faces left, so the shadow keeps the same
		// side relative to facing.
		if(!dy_object.OrientationIsRight)
			drive_disp.x = -drive_disp.x;
		
		spr_shadow.transform.position = dy_object.GetGroundReference () + drive_disp;
	}

	public void Hide() {
		spr_shadow.GetComponent<MeshRenderer>().enabled = false;
	}

	public void ShowAgain() {
		spr_shadow.GetComponent<MeshRenderer>().enabled = true;
	}

}
