// Stand-in for NGUI's UIWidget (the base of every drawn UI element): it holds the widget's colour, alpha and size. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = Mathf.Clamp01(value); }
	}

	// NGUI rebuilds the widget's geometry on its next draw; no geometry is kept here.
	public void MarkAsChanged()
	{
	}
}
