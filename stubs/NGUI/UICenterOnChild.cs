// Stand-in for NGUI's UICenterOnChild: on a grid inside a UIScrollView, moves the scroll view sideways so that a child
// stands at the centre of its clip region: the child asked for (CenterOn), or the active child nearest the centre
// (Recenter, on enable and when a drag is let go). onFinished is called on the next frame, when NGUI's spring would have
// arrived.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback();

	public OnCenterCallback onFinished;

	private UIScrollView _scrollView;
	private GameObject _centeredObject;
	private bool _finishPending;

	public GameObject centeredObject
	{
		get { return _centeredObject; }
	}

	void OnEnable()
	{
		if (_scrollView == null)
		{
			for (Transform t = transform.parent; t != null && _scrollView == null; t = t.parent)
				_scrollView = t.GetComponent<UIScrollView>();
			if (_scrollView != null)
				_scrollView.onDragFinished += Recenter;
		}
		Recenter();
	}

	void Update()
	{
		if (_finishPending)
		{
			_finishPending = false;
			if (onFinished != null)
				onFinished();
		}
	}

	public void Recenter()
	{
		Vector3 centre = Centre();
		Transform nearest = null;
		float nearestDistance = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			float distance = (Position(child) - centre).sqrMagnitude;
			if (distance < nearestDistance)
			{
				nearest = child;
				nearestDistance = distance;
			}
		}
		CenterOn(nearest);
	}

	public void CenterOn(Transform target)
	{
		_centeredObject = target != null ? target.gameObject : null;
		if (target != null && _scrollView != null)
		{
			_scrollView.MoveRelative(new Vector3(Centre().x - Position(target).x, 0f, 0f));
		}
		_finishPending = true;
	}

	private Vector3 Centre()
	{
		return _scrollView != null ? (Vector3)_scrollView.WindowCentre() : Vector3.zero;
	}

	private Vector3 Position(Transform child)
	{
		return _scrollView != null ? UIScrollView.PositionIn(child, _scrollView.transform) : child.localPosition;
	}
}
