using UnityEngine;

/// <summary>
/// Models an Action that Enable/Disable a GameObject.
/// </summary>
[System.Serializable]
public class ActionEnableGameObject : AC.Action
{
	/// <summary>
	/// The GameObject that will be Enabled/Disabled
	/// </summary>
	public GameObject m_object;

	/// <summary>
	/// If True, the object will be Enabled. If false, it will be Disabled
	/// </summary>
	public bool m_enabled;

	[SerializeField] private bool m_canBeSkipped;

	/// <summary>
	/// Constructor
	/// </summary>
	public ActionEnableGameObject() {
		isDisplayed = true;
		title = "Object: Enable GameObject";
	}
	
	/// <summary>
	/// Handles the Action execution.
	/// </summary>
	/// <returns>0</returns>
	public override float Run()
	{
		isRunning = false;

		// Runs once and ends at once; a null object throws.
		m_object.SetActive(m_enabled);
		return 0;
	}

	/// <summary>
	/// Lets the scene skip this step when it is marked skippable.
	/// </summary>
	public override bool CheckShouldSkip()
	{
		return m_canBeSkipped;
	}
}
