// Stand-in for NGUI's UIInput: a text field whose value is shown on its label (the label's first text when it is empty);
// each change runs its onChange callbacks; the Return key, which the host types, runs its onSubmit callbacks.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	private string _value = "";
	private string _defaultText;

	public string value
	{
		get { return _value; }
		set
		{
			if (value == null)
				value = "";
			if (label != null && _defaultText == null)
				_defaultText = label.text;
			if (_value == value)
				return;

			_value = value;
			if (label != null)
				label.text = _value.Length > 0 ? _value : _defaultText;
			EventDelegate.Execute(onChange);
		}
	}
}
