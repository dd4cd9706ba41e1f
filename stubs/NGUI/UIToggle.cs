// Stand-in for NGUI's UIToggle: a checkbox or, with a group number, one of a set of tabs of which one is on.
// A click flips it; each change is sent to its object as the message OnToggle.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public int group = 0;
	public bool optionCanBeNone = false;
	public bool startsActive = false;

	private bool _value;
	private bool _started;

	public bool value
	{
		get { return _started ? _value : startsActive; }
		set
		{
			if (!_started)
				startsActive = value;
			else if (group == 0 || value || optionCanBeNone)
				Set(value);
		}
	}

	void Start()
	{
		_started = true;
		_value = startsActive;
	}

	void OnClick()
	{
		if (enabled)
			value = !value;
	}

	private void Set(bool state)
	{
		if (_value == state)
			return;

		_value = state;
		if (state && group != 0)
		{
			foreach (UIToggle other in Object.FindObjectsOfType(typeof(UIToggle)) as UIToggle[])
			{
				if (other != this && other.group == group && other._value)
					other.Set(false);
			}
		}
		gameObject.SendMessage("OnToggle", SendMessageOptions.DontRequireReceiver);
	}
}
