/*
 * Confirms leaving a running game. OnEnable sets the message for a match or a normal game and
 * clears two flags; whichever button is pressed first sets its flag, and every later press is
 * ignored until the popup is enabled again. Accept closes the popup and exits the current game;
 * the back button and Back both go to the challenge tab of the event landing page, clearing the
 * screen stack.
 */
using UnityEngine;
using System;
using Framework.Audio;
using Framework.GUI;
using Framework.Utils;
using Framework.GUI.ScreenActions;
using RalreVio;

public class Screen_ExitGameConfirmationBheaviour : ScreenBehaviour
{
	private string _team = null;
	private Int32 _player = 0;
	[SerializeField]
	private UILabel _popupText = null;

	/// <summary>
	/// One-shot guards against a second tap, or the other button, acting while the first action is
	/// still running.
	/// </summary>
	private Boolean bAccept = false;
	private Boolean bBack = false;
	#region Properties
	public string Team
	{
		set	{ _team = value; }		
	}// Team	

	public Int32 Player
	{
		set	{ _player = value; }		
	}// Player
	#endregion Properties

	/// <summary>
	/// Setups the screen.
	/// </summary>
	public override void SetupScreen()
	{
		base.SetupScreen();
		gameObject.SetActive(true);
	}// SetupScreen

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		RegisterOnClickEvent("Btn_Button", OnClickAcceptButton);
		RegisterOnClickEvent("Btn_Back", OnClickBackButton);
	}// Awake

	public override void OnEnable()
	{
		if (PersistenceManager.Instance.Multiplayer)
		{
			_popupText.text = Localization.Get("_EXIT_MATCH");
		}
		else
		{
			_popupText.text = Localization.Get("_EXIT_GAME_CONFIRMATION");
		}
		// Reset on each showing so the popup can be used again after it was answered.
		bAccept = false;
		bBack = false;
	}// OnEnable

	protected override void Back()
	{
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((Int32)GameScreenManager.E_ScreenID.eSCREEN_EVENT_LANDING_PAGE, (Int32)GlobalParams.E_LandingPageScreenTabs.LandingPageScreenTabsChallenge, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);

	}// Back
	
	private void OnClickAcceptButton(GameObject go)
	{	
		if (bAccept || bBack)
			return;

		bAccept = true;
		
		// wrinted to avoid delay when popup closes
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);		
		
		// The popup is closed before the game exit call runs.
		BasketballGame.GetCurrentGame().ExitGame(true);

		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
	}// OnClickAcceptButton

	/// <summary>
	/// Unlike Back, this handler respects the one-shot guards.
	/// </summary>
	private void OnClickBackButton(GameObject go)
	{	
		if (bAccept || bBack)
			return;

		bBack = true;
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((Int32)GameScreenManager.E_ScreenID.eSCREEN_EVENT_LANDING_PAGE, (Int32)GlobalParams.E_LandingPageScreenTabs.LandingPageScreenTabsChallenge, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);		
	}// OnClickBackButton
}// Screen_ExitGameConfirmationBheaviour
