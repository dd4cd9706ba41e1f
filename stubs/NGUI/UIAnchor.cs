// Stand-in for NGUI's UIAnchor: places its object at a side of the screen plus relativeOffset (a fraction of the screen),
// in the UI's pixel space centred on the screen, once each time it is enabled.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;

	void Update()
	{
		float x = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? 0f
			: side == Side.BottomRight || side == Side.Right || side == Side.TopRight ? 1f : 0.5f;
		float y = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? 0f
			: side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1f : 0.5f;

		transform.localPosition = new Vector3(
			(x + relativeOffset.x - 0.5f) * Screen.width,
			(y + relativeOffset.y - 0.5f) * Screen.height,
			transform.localPosition.z);
		enabled = false;
	}
}
