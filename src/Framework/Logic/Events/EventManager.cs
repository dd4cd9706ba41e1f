using System.Collections.Generic;

namespace Framework.Logic.Events
{
	// Hands each event sent to the listeners registered, in their order; the last one created is the one the static calls reach
	public class EventManager
	{
		static EventManager _instance = null;

		private List<IListener> _listeners = new List<IListener>();

		public EventManager()
		{
			_instance = this;
		}

		public static void RegisterListener(IListener listener)
		{
			if (!_instance._listeners.Contains(listener))
				_instance._listeners.Add(listener);
		}

		public static void SendEvent(IEvent e)
		{
			foreach (IListener listener in _instance._listeners.ToArray())
				listener.OnEvent(e);
		}
	}
}
