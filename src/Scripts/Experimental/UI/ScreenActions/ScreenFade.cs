/*
 * Fade effect; Setup clears Working and records the channel, keeping the previous channel when
 * passed null.
 */
namespace Framework.GUI.ScreenActions
{
	public class ScreenFade : ScreenAction
	{

		public ScreenFade() : base(ScreenActionType.Fade)
		{
		}
		
		public override void Setup(ScreenActionID id, ScreenChannel channel)
		{
			Working = false;

			if (channel != null)
			{
				Channel = channel;
			}
		}
		
		public override void Update()
		{
			if (Working)
			{
			}
		}
	}
}
