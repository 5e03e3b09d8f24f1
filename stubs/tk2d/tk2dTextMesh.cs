// Stand-in for 2D Toolkit text (tk2dTextMesh): keeps its text and colour; the host reads them to show the screen.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	private string _text = string.Empty;
	[SerializeField]
	private Color _color = new Color(1f, 1f, 1f, 1f);

	public string text
	{
		get { return _text; }
		set { _text = value ?? string.Empty; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}
}
