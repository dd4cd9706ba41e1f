/*
 * Confirmation popup for publishing on Twitter. ConfirmTwitterAction stores the source screen
 * statically and opens the popup. Accepting closes it and shares according to the source type: the
 * individual rank for a ranking screen, the bought player for the new-player screen, and otherwise
 * the current game's multiplayer or training result. Back only closes it.
 */
using RalreVio;
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.Utils;

public class Screen_PublishTwitterConfirmationBehaviour : ScreenBehaviour
{
	// The screen whose content is published
	private static ScreenBehaviour _sourceScreen = null;

	/// <summary>
	/// Asks to confirm the publication on Twitter of what the source screen shares.
	/// </summary>
	public static void ConfirmTwitterAction(ScreenBehaviour sourceScreen)
	{
		_sourceScreen = sourceScreen;
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.TwitterConfirmation, 3);
	}// ConfirmTwitterAction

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
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(this.gameObject);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);

		// For a ranking source nothing is read from the screen itself, unlike the Facebook popup,
		// which takes its message and picture.
		if (_sourceScreen is Screen_ShareRanking)
		{
			SingletonComponent<Twitter>.Instance.ShareIndividualRank();
		}
		else if (_sourceScreen is Screen_NewPlayer)
		{
			SingletonComponent<Twitter>.Instance.SharePlayerBuy();
		}
		else if (PersistenceManager.Instance.Multiplayer)
		{
			// The current game object is passed whole, where the Facebook popup passes only its
			// type.
			SingletonComponent<Twitter>.Instance.ShareMultipayerResult(BasketballGame.GetCurrentGame());
		}
		else
		{
			SingletonComponent<Twitter>.Instance.ShareTrainingResult(BasketballGame.GetCurrentGame());
		}
	}// OnClickAcceptButton

	private void OnClickBackButton(GameObject go)
	{
		Back();
	}// OnClickBackButton
}// Screen_PublishTwitterConfirmationBehaviour
