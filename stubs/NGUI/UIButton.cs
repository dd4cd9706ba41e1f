// Stand-in for NGUI's UIButton: a button is enabled while its collider is, so that touches reach it; its normal sprite is shown on its UISprite.
// A click on an enabled button runs its onClick callbacks, the handlers the scene wires to it.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	private string _normalSprite;

	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return enabled && col != null && col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null)
				col.enabled = value;
		}
	}

	public string normalSprite
	{
		get { return _normalSprite; }
		set
		{
			_normalSprite = value;
			UISprite sprite = GetComponentInChildren<UISprite>();
			if (sprite != null)
				sprite.spriteName = value;
		}
	}

	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}
