/*
 * Stand-in for 2D Toolkit's text mesh (tk2dTextMesh) and bitmap font asset (tk2dFontData; its glyph and
 * kerning records, tk2dFontChar and tk2dFontKerning, are in 002_Assets/src). Nothing is drawn: the text mesh
 * holds its text, font, colour, scale and sorting order, and estimates the size of a string.
 */
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}

public class tk2dTextMesh : MonoBehaviour
{
	string textValue = "";
	tk2dFontData fontValue;
	Color colorValue = Color.white;
	Vector3 scaleValue = new Vector3(1f, 1f, 1f);
	int sortingOrder;

	public string text
	{
		get { return textValue; }
		set { textValue = value; }
	}

	public tk2dFontData font
	{
		get { return fontValue; }
		set { fontValue = value; }
	}

	public Color color
	{
		get { return colorValue; }
		set { colorValue = value; }
	}

	public Vector3 scale
	{
		get { return scaleValue; }
		set { scaleValue = value; }
	}

	public int SortingOrder
	{
		get { return sortingOrder; }
		set { sortingOrder = value; }
	}

	/// <summary>Builds the mesh from the text and settings; with nothing drawn there is nothing to build.</summary>
	public void Commit()
	{
	}

	/// <summary>
	/// The local bounds the string would take, centred on the object: one unit per character across (the
	/// longest line) and one unit per line down, times the scale.
	/// </summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		int longest = 0;
		int lines = 0;
		foreach (string line in (str ?? "").Split('\n'))
		{
			lines++;
			if (line.Length > longest)
			{
				longest = line.Length;
			}
		}
		float width = System.Math.Abs(longest * scaleValue.x);
		float height = System.Math.Abs(lines * scaleValue.y);
		Bounds bounds = new Bounds();
		bounds.min = new Vector3(-width / 2f, -height / 2f, 0f);
		bounds.max = new Vector3(width / 2f, height / 2f, 0f);
		return bounds;
	}
}
