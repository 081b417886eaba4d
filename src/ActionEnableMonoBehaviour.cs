using UnityEngine;

/// <summary>
/// Models an Action that Enable/Disable a MonoBehaviour.
/// </summary>
[System.Serializable]
public class ActionEnableMonoBehaviour : AC.Action
{
	/// <summary>
	/// The MonoBehaviour that will be Enabled/Disabled
	/// </summary>
	public MonoBehaviour m_class;
	
	/// <summary>
	/// If True, the MonoBehaviour will be Enabled. If false, it will be Disabled
	/// </summary>
	public bool m_enabled;
	
	/// <summary>
	/// Constructor
	/// </summary>
	public ActionEnableMonoBehaviour() {
		isDisplayed = true;
		title = "Object: Enable MonoBehaviour";
	}
	
	/// <summary>
	/// Handles the Action execution.
	/// </summary>
	/// <returns>0</returns>
	public override float Run()
	{
		isRunning = false;

		// A null component throws here.
		m_class.enabled = m_enabled;
		return 0;
	}
}
