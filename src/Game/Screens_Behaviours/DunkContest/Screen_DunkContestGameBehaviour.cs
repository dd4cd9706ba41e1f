/*
 * A screen carrying the dunk contest set in the inspector, which the dunk selection screen
 * configures before play.
 */
using UnityEngine;
using Framework.GUI;

public class Screen_DunkContestGameBehaviour : ScreenBehaviour
{
	[SerializeField]
	private BasketballGameDunkContest _gameDunkContest;

	// The contest played on this screen
	public BasketballGameDunkContest GameDunkContest
	{
		get { return _gameDunkContest; }
	}

	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}
}
