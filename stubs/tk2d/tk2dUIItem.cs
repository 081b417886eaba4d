// Stand-in for 2D Toolkit's tk2dUIItem: a pressable UI button. Down/Up/Click are raised as C# events
// and, when sendMessageTarget and the method name are set, a click as a message to that object. There is no touch or mouse here: SimulateClick (or Press/Release from a
// test) drives it. Also tk2dUITouch, the touch the item was last pressed with.
using System;
using UnityEngine;

[Serializable]
public struct tk2dUITouch
{
	public int fingerId;
	public Vector2 position;

	public tk2dUITouch(int fingerId, Vector2 position)
	{
		this.fingerId = fingerId;
		this.position = position;
	}
}

public class tk2dUIItem : MonoBehaviour
{
	/// <summary>Object that gets the SendMessageOnClickMethodName message (nothing is sent while null).</summary>
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;

	private bool isPressed;
	private tk2dUITouch touch;

	/// <summary>True between a press and its release.</summary>
	public bool IsPressed => isPressed;

	/// <summary>The touch of the last press.</summary>
	public tk2dUITouch Touch => touch;

	/// <summary>A full click: down, up, click, release.</summary>
	public void SimulateClick()
	{
		Press(new tk2dUITouch(0, ScreenPositionOfItem()));
		Release(true);
	}

	public void Press()
	{
		Press(new tk2dUITouch(0, ScreenPositionOfItem()));
	}

	/// <summary>Presses the item with that touch: OnDown.</summary>
	public void Press(tk2dUITouch pressTouch)
	{
		touch = pressTouch;
		isPressed = true;
		if (OnDown != null)
			OnDown();
	}

	/// <summary>Lets go: OnUp, then OnClick when the release is a click (still over the item).</summary>
	public void Release(bool click)
	{
		if (!isPressed)
			return;
		isPressed = false;
		if (OnUp != null)
			OnUp();
		if (click)
		{
			if (OnClick != null)
				OnClick();
			Send(SendMessageOnClickMethodName);
		}
	}

	private void Send(string methodName)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
			sendMessageTarget.SendMessage(methodName);
	}

	private Vector2 ScreenPositionOfItem()
	{
		Camera cam = tk2dUIManager.Instance != null ? tk2dUIManager.Instance.GetUICameraForControl(gameObject) : Camera.main;
		if (cam == null)
			return Vector2.zero;
		Vector3 p = cam.WorldToScreenPoint(transform.position);
		return new Vector2(p.x, p.y);
	}

	private void OnDisable()
	{
		// A press does not survive the button going away.
		isPressed = false;
	}
}
