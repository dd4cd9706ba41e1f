namespace Framework.GUI
{
	// Marks the game's screen manager, which forwards its screen requests to a ScreenManager
	public interface IScreenProxy
	{
	}
}
