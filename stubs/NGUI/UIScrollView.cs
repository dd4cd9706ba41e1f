// Stand-in for NGUI's UIScrollView: moves its content (its children) inside the clip region of the UIPanel on the same object.
// Drags arrive as the messages OnPress(bool) and OnDrag(Vector2) and move it sideways; onDragFinished is called when a drag
// is let go.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragFinished;

	private bool _hasStartPosition;
	private Vector3 _startPosition;
	private bool _dragged;

	void Awake()
	{
		CaptureStartPosition();
	}

	public void ResetPosition()
	{
		CaptureStartPosition();
		transform.localPosition = _startPosition;
	}

	public void MoveRelative(Vector3 relative)
	{
		CaptureStartPosition();
		transform.localPosition += relative;
	}

	public bool RestrictWithinBounds(bool instant)
	{
		return RestrictWithinBounds(instant, true, true);
	}

	// Keeps the content over the clip region: content smaller than the region stays inside it, larger content covers it.
	// Nothing springs here, so the move is always instant.
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null || panel.baseClipRegion.z <= 0f || panel.baseClipRegion.w <= 0f)
			return false;

		bool found = false;
		float minX = 0f, minY = 0f, maxX = 0f, maxY = 0f;
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
		{
			if (!widget.gameObject.activeInHierarchy)
				continue;
			Vector3 pos = PositionIn(widget.transform, transform);
			float halfWidth = widget.width * 0.5f;
			float halfHeight = widget.height * 0.5f;
			minX = found ? Mathf.Min(minX, pos.x - halfWidth) : pos.x - halfWidth;
			minY = found ? Mathf.Min(minY, pos.y - halfHeight) : pos.y - halfHeight;
			maxX = found ? Mathf.Max(maxX, pos.x + halfWidth) : pos.x + halfWidth;
			maxY = found ? Mathf.Max(maxY, pos.y + halfHeight) : pos.y + halfHeight;
			found = true;
		}
		if (!found)
			return false;

		Vector2 centre = WindowCentre();
		Vector2 half = new Vector2(panel.baseClipRegion.z * 0.5f, panel.baseClipRegion.w * 0.5f);
		Vector3 offset = new Vector3(
			horizontal ? Constrain(minX, maxX, centre.x - half.x, centre.x + half.x) : 0f,
			vertical ? Constrain(minY, maxY, centre.y - half.y, centre.y + half.y) : 0f,
			0f);
		if (offset.x == 0f && offset.y == 0f)
			return false;

		MoveRelative(offset);
		return true;
	}

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			_dragged = false;
			return;
		}
		if (_dragged)
		{
			_dragged = false;
			RestrictWithinBounds(true);
			if (onDragFinished != null)
				onDragFinished();
		}
	}

	void OnDrag(Vector2 delta)
	{
		_dragged = true;
		MoveRelative(new Vector3(delta.x, 0f, 0f));
	}

	// The centre of the clip region in the content's space: the region stays where it was while the content moves.
	internal Vector2 WindowCentre()
	{
		CaptureStartPosition();
		UIPanel panel = GetComponent<UIPanel>();
		Vector3 moved = _startPosition - transform.localPosition;
		return panel != null
			? new Vector2(moved.x + panel.baseClipRegion.x, moved.y + panel.baseClipRegion.y)
			: new Vector2(moved.x, moved.y);
	}

	// The position of t in the space of root, one of its parents (UI content is neither rotated nor scaled).
	internal static Vector3 PositionIn(Transform t, Transform root)
	{
		Vector3 pos = Vector3.zero;
		for (; t != null && t != root; t = t.parent)
			pos += t.localPosition;
		return pos;
	}

	private void CaptureStartPosition()
	{
		if (!_hasStartPosition)
		{
			_hasStartPosition = true;
			_startPosition = transform.localPosition;
		}
	}

	private static float Constrain(float contentMin, float contentMax, float windowMin, float windowMax)
	{
		if (contentMax - contentMin > windowMax - windowMin)
		{
			if (contentMin > windowMin)
				return windowMin - contentMin;
			if (contentMax < windowMax)
				return windowMax - contentMax;
		}
		else
		{
			if (contentMin < windowMin)
				return windowMin - contentMin;
			if (contentMax > windowMax)
				return windowMax - contentMax;
		}
		return 0f;
	}
}
