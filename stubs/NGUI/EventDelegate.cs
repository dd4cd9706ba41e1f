// Stand-in for NGUI's EventDelegate: a callback kept in a list that a widget runs when its event happens. Like NGUI's, it
// keeps the callback's target and method name as its serialized fields, so an instantiated copy calls the copy's target.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] private MonoBehaviour mTarget;
	[SerializeField] private string mMethodName;
	[NonSerialized] private Callback mCachedCallback;

	public EventDelegate(Callback callback)
	{
		mCachedCallback = callback;
		mTarget = callback.Target as MonoBehaviour;
		mMethodName = callback.Method.Name;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			if (del.mCachedCallback == null && del.mTarget != null)
				del.mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), del.mTarget, del.mMethodName);
			if (del.mCachedCallback != null)
				del.mCachedCallback();
		}
	}
}
