// Stand-in for 2D Toolkit's tk2dTextMesh: a text label (text, color, scale, anchor) with its MeshRenderer
// and MeshFilter. Setting the text or Commit rebuilds the mesh: one quad (four vertices) of characterWidth by
// lineHeight per character, maxChars quads in all (the rest collapsed). Nothing is drawn; a bounds
// estimate is given from the number of lines and characters.
using UnityEngine;

public enum tk2dTextMeshAnchor
{
	UpperLeft, UpperCenter, UpperRight,
	MiddleLeft, MiddleCenter, MiddleRight,
	LowerLeft, LowerCenter, LowerRight
}

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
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

	/// <summary>Characters the mesh has room for: its quads.</summary>
	public int maxChars = 16;

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; Commit(); }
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

	/// <summary>Each text mesh builds a mesh of its own (a copy does not share its original's).</summary>
	private void Awake()
	{
		GetComponent<MeshFilter>().sharedMesh = new Mesh();
		Commit();
	}

	/// <summary>Rebuilds the mesh of the MeshFilter: the quads of the first maxChars characters, line by line.</summary>
	public void Commit()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter.sharedMesh == null)
			filter.sharedMesh = new Mesh();
		Vector3[] v = new Vector3[maxChars * 4];
		float w = characterWidth * _scale.x, h = lineHeight * _scale.y;
		int col = 0, line = 0;
		for (int i = 0; i < _text.Length && i < maxChars; i++)
		{
			if (_text[i] == '\n')
			{
				col = 0;
				line++;
				continue;
			}
			v[i * 4] = new Vector3(col * w, -line * h, 0f);
			v[i * 4 + 1] = new Vector3((col + 1) * w, -line * h, 0f);
			v[i * 4 + 2] = new Vector3(col * w, -(line + 1) * h, 0f);
			v[i * 4 + 3] = new Vector3((col + 1) * w, -(line + 1) * h, 0f);
			col++;
		}
		filter.sharedMesh.vertices = v;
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
