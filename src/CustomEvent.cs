using UnityEngine;

/// <summary>
/// Base of the game's own cutscene steps (the Action* classes). It is an Adventure Creator action
/// with nothing added: each step sets isDisplayed and title in its constructor, overrides Run(),
/// and uses isRunning to tell its first call from the next ones. Steps that need a coroutine borrow
/// a MonoBehaviour of the scene, since an action is not one.
/// </summary>
[System.Serializable]
public class CustomEvent : AC.Action
{
	public CustomEvent()
	{
	}
}
