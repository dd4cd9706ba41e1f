// Stand-in for NGUI's EventDelegate: a callback kept in a list that a widget runs when its event happens.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private Callback _callback;

	public EventDelegate(Callback callback)
	{
		_callback = callback;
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
			del._callback();
	}
}
