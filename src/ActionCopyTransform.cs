/*
 * Copies the world position, world rotation and local scale from the source onto the target, and
 * ends immediately.
 */
using UnityEngine;

[System.Serializable]
public class ActionCopyTransform : CustomEvent
{
	[SerializeField] private Transform m_sourceObj;
	[SerializeField] private Transform m_targetObj;

	protected ActionCopyTransform() {
		isDisplayed = true;
		title = "Action: CopyTransform";
	}

	public override float Run()
	{
		m_targetObj.position = m_sourceObj.position;
		m_targetObj.rotation = m_sourceObj.rotation;
		// Scale is copied as local scale, so the sizes match in the world only when both parents
		// have the same scale.
		m_targetObj.localScale = m_sourceObj.localScale;
		isRunning = false;
		return 0f;
	}
}
