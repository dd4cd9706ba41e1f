// Stand-in for NGUI's UIAnchor: places its object relativeOffset (a fraction of the screen) away from the screen's centre,
// in the UI's pixel space centred on the screen, once each time it is enabled.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = Vector2.zero;

	void Update()
	{
		transform.localPosition = new Vector3(
			relativeOffset.x * Screen.width,
			relativeOffset.y * Screen.height,
			transform.localPosition.z);
		enabled = false;
	}
}
