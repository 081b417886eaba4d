// Stand-in for 2D Toolkit's tk2dUITextInput: a one-line text field (Text, focus, the label showing the
// text and the label shown while it is empty). A click of its selection button (its own tk2dUIItem
// when none is set) focuses it. There is no keyboard here: a test or the host sets Text, and a change
// of the text is sent as the message SendMessageOnTextChangeMethodName to sendMessageTarget, as typing does.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	/// <summary>The button whose click focuses the field.</summary>
	public tk2dUIItem selectionBtn;

	/// <summary>Label showing the text.</summary>
	public tk2dTextMesh inputLabel;

	/// <summary>Label shown instead while the text is empty.</summary>
	public tk2dTextMesh emptyDisplayLabel;

	public string emptyDisplayText = "";

	public int maxCharacterLength = 30;

	/// <summary>The object told of a text change, and the message it gets (scene data).</summary>
	public GameObject sendMessageTarget;
	public string SendMessageOnTextChangeMethodName = "";

	[SerializeField]
	private string text = "";
	private bool isFocus;

	public bool IsFocus => isFocus;

	public string Text
	{
		get { return text; }
		set
		{
			string v = value ?? "";
			if (maxCharacterLength > 0 && v.Length > maxCharacterLength)
				v = v.Substring(0, maxCharacterLength);
			if (v == text)
				return;
			text = v;
			RefreshLabels();
			if (sendMessageTarget != null && SendMessageOnTextChangeMethodName.Length > 0)
				sendMessageTarget.SendMessage(SendMessageOnTextChangeMethodName);
		}
	}

	private void Awake()
	{
		if (inputLabel == null)
			inputLabel = MakeLabel("InputLabel");
		if (emptyDisplayLabel == null)
			emptyDisplayLabel = MakeLabel("EmptyDisplayLabel");
		if (selectionBtn == null)
			selectionBtn = GetComponent<tk2dUIItem>();
		RefreshLabels();
	}

	private void OnEnable()
	{
		if (selectionBtn != null)
			selectionBtn.OnClick += Select;
	}

	private void OnDisable()
	{
		if (selectionBtn != null)
			selectionBtn.OnClick -= Select;
		SetFocus(false);
	}

	private void Select()
	{
		SetFocus(true);
	}

	/// <summary>A click on the field (src invokes it by name to focus the field): clicks the selection button and focuses the field.</summary>
	public void SimulateClick()
	{
		if (selectionBtn != null)
			selectionBtn.SimulateClick();
		if (!isFocus)
			SetFocus(true);
	}

	private tk2dTextMesh MakeLabel(string labelName)
	{
		GameObject go = new GameObject(labelName);
		go.transform.SetParent(transform, false);
		return go.AddComponent<tk2dTextMesh>();
	}

	public void SetFocus(bool focus)
	{
		if (focus == isFocus)
			return;
		isFocus = focus;
		RefreshLabels();
	}

	private void RefreshLabels()
	{
		bool empty = string.IsNullOrEmpty(text);
		if (inputLabel != null)
		{
			inputLabel.text = text;
			inputLabel.Commit();
		}
		if (emptyDisplayLabel != null)
		{
			if (empty && !isFocus)
			{
				emptyDisplayLabel.text = emptyDisplayText;
				emptyDisplayLabel.Commit();
			}
			emptyDisplayLabel.gameObject.SetActive(empty && !isFocus);
		}
	}
}
