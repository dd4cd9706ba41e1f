/*
 * Game screen that activates its GameObject on setup and keeps the team and player index passed to
 * SetPlayer, exposed through two read-only properties.
 */
using Framework.GUI;
using Framework.GUI.ScreenActions;
using RalreVio;

public class LanderexScreen_3PGameBehaviour : ScreenBehaviour
{
	private Team _team;

	private int _nPlayerIndex;

	public Team PlayerTeam { get { return _team; } }
	public int PlayerIndex { get { return _nPlayerIndex; } }

	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}

	public override void Awake()
	{
		base.Awake();
	}

	public void SetPlayer(Team team, int nPlayerIndex)
	{
		_team = team;
		_nPlayerIndex = nPlayerIndex;
	}
}
