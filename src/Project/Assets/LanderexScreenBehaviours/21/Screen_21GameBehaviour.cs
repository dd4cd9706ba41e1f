/*
 * Screen behaviour that, after the base setup, only activates its own GameObject.
 */
using Framework.GUI;

public class Screen_21GameBehaviour : ScreenBehaviour
{
	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();
	}
}
