/*
 * Confirms leaving the current screen, closing the popup either way. OnEnable shows the match or
 * game exit message depending on the multiplayer flag. On accept in a live match it goes to the
 * multiplayer screen, or to the event screen when the challenge has an event, and then asks the
 * network to delete the current challenge; outside a match it replaces the whole stack with the
 * main screen. The back button and Back only close the popup.
 */
using RalreVio;
using UnityEngine;
using System;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using Framework.PlatformNetwork;

public class Screen_ExitLPConfirmation : ScreenBehaviour
{
	[SerializeField]
	private UILabel _popupText = null;

	#region Properties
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
	}// OnEnable

	protected override void Back()
	{	
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}// Back
	
	private void OnClickAcceptButton(GameObject go)
	{	
		// Closing the popup and playing the sound come before the navigation below.
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
		if (PersistenceManager.Instance.Multiplayer)
		{
			
			if (string.IsNullOrEmpty(PersistenceManager.Instance.CurrentChallenge.GameEvent))
			{
				SingletonComponent<GameScreenManager>.Instance.GotoScreen((Int32)GameScreenManager.ScreenID.MultiPlayer, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current);
			}
			else
			{
				Screen_ActiveEventsBehaviour.ShowScreen(PersistenceManager.Instance.CurrentChallenge != null ? PersistenceManager.Instance.CurrentChallenge.GameEvent : string.Empty);
			}
			
			// The challenge is deleted after the navigation call, using the challenge still held
			// in PersistenceManager.
			SingletonComponent<ApplicationNetwork>.Instance.Cmd_DeleteChallenge(PersistenceManager.Instance.CurrentChallenge);
		}
		else
		{
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((Int32)GameScreenManager.ScreenID.Main, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All);
		}
	}// OnClickAcceptButton

	private void OnClickBackButton(GameObject go)
	{	
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);	
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);		
	}// OnClickBackButton
}// Screen_ExitLPConfirmation
