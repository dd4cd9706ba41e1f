// Stand-in for NGUI's UISprite: a widget that shows one sprite of an atlas by name, filled from 0 to 1.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName = "";

	private float _fillAmount = 1f;

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp01(value); }
	}
}
