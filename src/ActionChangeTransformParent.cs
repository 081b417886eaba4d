/*
 * Reparents the source transform under the target transform as an instant action that ends in the
 * same call with no wait.
 */
using UnityEngine;

[System.Serializable]
public class ActionChangeTransformParent : CustomEvent
{
	[SerializeField] private Transform m_sourceObj;
	[SerializeField] private Transform m_targetObj;

	protected ActionChangeTransformParent() {
		isDisplayed = true;
		title = "Action: ChangeTransformParent";
	}

	public override float Run()
	{
		m_sourceObj.SetParent(m_targetObj);	
		isRunning = false;
		return 0f;
	}
}
