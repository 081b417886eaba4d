// Stand-in for 2D Toolkit's tk2dTextMesh: a text label (text, color, scale, anchor); Commit rebuilds
// the mesh. Nothing is drawn; a bounds estimate is given from the number of lines and characters.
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

	/// <summary>Width and height of one character, in local units (for the bounds estimate).</summary>
	public float characterWidth = 10f;
	public float lineHeight = 16f;

	public tk2dTextMeshAnchor anchor = tk2dTextMeshAnchor.LowerLeft;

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

	/// <summary>Rebuilds the mesh: nothing to draw here.</summary>
	public void Commit()
	{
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
