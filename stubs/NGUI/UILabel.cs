// Stand-in for NGUI's UILabel: a widget that holds its text and its outline/shadow colour.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
	public Color effectColor = Color.black;
}
