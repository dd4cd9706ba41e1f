/*
 * Confirmation popup for buying a player. The caller sets Team and Player before opening it.
 * Accepting closes the popup and tries the purchase through PersistenceManager.buyPlayer. On
 * success it tells the team selection screen and opens the new-player screen for that team; on
 * failure it shows the insufficient-coins popup instead. Back only closes the popup and plays the
 * back sound.
 */
using RalreVio;
using UnityEngine;
using System;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;

public class Screen_BuyConfirmationBheaviour : ScreenBehaviour
{
	/// <summary>
	/// These are write-only, and nothing here checks that they were set, so a popup opened without
	/// them passes null and 0 to buyPlayer.
	/// </summary>
	private string _team = null;
	private Int32 _player = 0;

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

	protected override void Back()
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}// Back

	private void OnClickAcceptButton(GameObject go)
	{
		// The popup closes before the purchase in both outcomes, so neither the error popup nor
		// the new-player screen opens on top of it.
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);

		if (!PersistenceManager.Instance.buyPlayer(_team, _player))
		{
			Screen_PopUp.ShowPopup(string.Empty, "_ERROR_INSUFFICIENT_COINS", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, ScreenAction.ScreenActionID.Transition_Center);
			return;
		}

		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
		// The team screen is told first, and the new-player screen is opened after it, then given
		// the team.
		SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.SelectTeam).GetComponent<Screen_TeamBehaviour>().OnPlayerBought();

		// Congratulation, from where the new player can be shared
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.NewPlayer, 3);
		SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.NewPlayer).GetComponent<Screen_NewPlayer>().playerBought(_team);
	}// OnClickAcceptButton

	private void OnClickBackButton(GameObject go)
	{
		Back();
	}// OnClickBackButton
}// Screen_BuyConfirmationBheaviour
