// Stand-in for 2D Toolkit's tk2dTextMesh: a text label (text, color, scale, maxChars, anchor)
// whose changes take effect on Commit. Nothing is drawn; a bounds estimate is given from the
// number of lines and characters.
using UnityEngine;

public enum tk2dTextMeshAnchor
{
	UpperLeft, UpperCenter, UpperRight,
	MiddleLeft, MiddleCenter, MiddleRight,
	LowerLeft, LowerCenter, LowerRight
}

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	private string _text = "";

	[SerializeField]
	private Color _color = Color.white;

	[SerializeField]
	private Vector3 _scale = new Vector3(1f, 1f, 1f);

	[SerializeField]
	private int _maxChars = 16;

	/// <summary>Width and height of one character, in local units (for the bounds estimate).</summary>
	public float characterWidth = 10f;
	public float lineHeight = 16f;

	public tk2dTextMeshAnchor anchor = tk2dTextMeshAnchor.LowerLeft;

	private string committedText = "";

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int maxChars
	{
		get { return _maxChars; }
		set { _maxChars = value; }
	}

	/// <summary>The text as last committed (cut at maxChars when maxChars is above zero).</summary>
	public string CommittedText => committedText;

	/// <summary>Applies the pending changes (the text becomes what a rebuilt mesh would show).</summary>
	public void Commit()
	{
		string t = _text ?? "";
		committedText = (_maxChars > 0 && t.Length > _maxChars) ? t.Substring(0, _maxChars) : t;
	}

	public void ForceBuild()
	{
		Commit();
	}

	/// <summary>Estimated local bounds of a string: longest line × characterWidth by lines × lineHeight, scaled, placed by the anchor.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		str = str ?? "";
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines)
			if (line.Length > longest)
				longest = line.Length;
		float w = longest * characterWidth * Mathf.Abs(_scale.x);
		float h = lines.Length * lineHeight * Mathf.Abs(_scale.y);
		int a = (int)anchor;
		float cx = (a % 3 == 0) ? w / 2f : (a % 3 == 1 ? 0f : -w / 2f);
		float cy = (a / 3 == 0) ? -h / 2f : (a / 3 == 1 ? 0f : h / 2f);
		return new Bounds(new Vector3(cx, cy, 0f), new Vector3(w, h, 0f));
	}
}
