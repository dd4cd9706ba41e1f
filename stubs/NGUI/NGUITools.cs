// Stand-in for NGUI's NGUITools: the helper the screens call.
using UnityEngine;

public static class NGUITools
{
	// Sizes a widget's box collider to the widget.
	public static void UpdateWidgetCollider(BoxCollider box)
	{
		if (box == null)
			return;
		UIWidget widget = box.GetComponent<UIWidget>();
		if (widget != null)
			box.size = new Vector3(widget.width, widget.height, box.size.z);
	}
}
