// Stand-in for NGUI's UIPanel: the container of widgets, with its alpha and its clip region (x, y: centre; z, w: size).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 baseClipRegion;

	private float _alpha = 1f;

	public float alpha
	{
		get { return _alpha; }
		set { _alpha = Mathf.Clamp01(value); }
	}
}
