using UnityEngine;

/// <summary>
/// Models an action Type.
/// </summary>
[System.Serializable]
public class ActionType
{
	/// <summary>
	/// The name of the .cs file containing the class.
	/// </summary>
	public string fileName;
	
	/// <summary>
	/// The title to display in the Inspector.
	/// </summary>
	public string title;

	/// <summary>
	/// If True, the Action Type will appear in the Inspector's "Add action" popup.
	/// </summary>
	public bool isEnabled;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="_fileName">The name of the .cs file containing the class.</param>
	/// <param name="_title">The name to display in the Inspector</param>
	public ActionType (string _fileName, string _title) {
		// A new type always starts enabled, so it shows in the "Add action" popup until switched
		// off.
		fileName = _fileName;
		title = _title;
		isEnabled = true;
	}
	
}
