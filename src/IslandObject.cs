/*
 * Once triggered, the object deactivates itself as soon as its x position, widened by border on
 * each side, lies outside the camera's left and right anchors.
 */
using UnityEngine;

public class IslandObject : DynamicLevelObject
{
	private bool m_canDisable;
	public float border;
	
	private StageReferences m_stageRefs;
	
	private float m_left, m_right, m_x;

	protected override void OnTriggered()
	{
		m_canDisable = true;
		m_stageRefs = Camera.main.GetComponent<StageReferences>();
	}
	
	private bool CheckInsideCamera()
	{
		m_left = m_stageRefs.anchor_lowerLeft.transform.position.x;
		m_right = m_stageRefs.anchor_upperRight.transform.position.x;
		
		m_x = transform.position.x;
		
		// For example, with anchors at 0 and 100 and a border of 10, the object stays active while
		// x is between -10 and 110.
		return (m_x + border) > m_left && (m_x - border) < m_right;
	}
	
	protected override void MovimentationProcessor()
	{
		base.MovimentationProcessor();
		
		if( m_canDisable && !CheckInsideCamera() )
			gameObject.SetActive(false);
	}
}
