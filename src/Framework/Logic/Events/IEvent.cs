namespace Framework.Logic.Events
{
	// A message sent through the EventManager: what happened, who sends it, who it is for, and what goes with it
	public class IEvent
	{
		public IEvent(int msg, int sender, int receiver, object extraInfo)
		{
			Msg = msg;
			Sender = sender;
			Receiver = receiver;
			ExtraInfo = extraInfo;
		}

		public int Msg { get; private set; }
		public int Sender { get; private set; }
		public int Receiver { get; private set; }
		public object ExtraInfo { get; private set; }
	}
}
