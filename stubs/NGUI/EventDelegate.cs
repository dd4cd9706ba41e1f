// Stand-in for NGUI's EventDelegate: a callback kept in a list that a widget runs when its event happens. Like NGUI's, it
// keeps the callback's target and method name as its serialized fields, so an instantiated copy calls the copy's target.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] private MonoBehaviour _target;
	[SerializeField] private string _methodName;
	[NonSerialized] private Callback _callback;

	public EventDelegate(Callback callback)
	{
		_callback = callback;
		_target = callback.Target as MonoBehaviour;
		_methodName = callback.Method.Name;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	/// <summary>
	/// A null list throws here, whereas NGUI's Execute does nothing for it.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			if (del._callback == null && del._target != null)
				del._callback = (Callback)Delegate.CreateDelegate(typeof(Callback), del._target, del._methodName);
			if (del._callback != null)
				del._callback();
		}
	}
}
