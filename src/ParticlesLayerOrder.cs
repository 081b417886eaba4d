/*
 * Applies a fixed sorting order and an optional sorting layer to a particle object's renderer on
 * Awake. It also offers a static helper that turns a vertical position into a sprite sorting
 * order.
 */
using UnityEngine;

public class ParticlesLayerOrder : MonoBehaviour {
	public GameObject particleSystem_system;
	
	public string str_layer;
	public bool b_dynamicLayerOrder;
	
	public int i_defaulOrder;
	public int i_layerBonus;
	public bool b_inverseValue;

	public float f_layerStep = 0.01f;
	public float f_startPositionBase = 0.05f;
	public int i_multiplyBonus = 1;

	void Awake()
	{
		if (particleSystem_system != null)
		{
			particleSystem_system.GetComponent<Renderer>().sortingOrder = i_defaulOrder;
		}
		if (!string.IsNullOrEmpty(str_layer))
		{
			particleSystem_system.GetComponent<Renderer>().sortingLayerName = str_layer;
		}
	}
	
	public static int CalculateOrderInLayer(tk2dBaseSprite sprite, float yPositon, float startBase, float layerStep, int multiplyBonus, int layerBonus, bool inverseValue)
	{
		// Counts layerStep-sized steps above startBase, rounded up. E.g. y 1.5, base 0.5 and step
		// 0.75 give ceil(1.33)=2; times multiplyBonus 2 plus layerBonus 10 this is 14, or -14 with
		// inverseValue.
		float bonusFloat = Mathf.Ceil((yPositon - startBase) / layerStep);
		int orderBonus = (int)((bonusFloat * multiplyBonus) + layerBonus);

		if (inverseValue)
		{
			orderBonus = -orderBonus;
		}

		if (sprite != null)
			sprite.SortingOrder = orderBonus;

		return orderBonus;
	}
}
