namespace Framework.Logic.Events
{
	// Receives every event sent through the EventManager it is registered with
	public interface IListener
	{
		void OnEvent(IEvent e);
	}
}
