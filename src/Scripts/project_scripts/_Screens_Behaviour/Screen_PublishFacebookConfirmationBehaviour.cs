/*
 * Confirmation popup for publishing on Facebook. ConfirmFacebookAction stores the source screen in
 * a static field and opens the popup. Accepting closes the popup and picks what to share from the
 * source screen's type: a ranking message and picture for a ranking screen, the bought player for
 * the new-player screen, and otherwise the current game's result, multiplayer or training as the
 * persisted flag says. Back only closes it.
 */
using RalreVio;
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.Utils;

public class Screen_PublishFacebookConfirmationBehaviour : ScreenBehaviour
{
	// The screen whose content is published
	private static ScreenBehaviour _sourceScreen = null;

	/// <summary>
	/// Asks to confirm the publication on Facebook of what the source screen shares.
	/// </summary>
	public static void ConfirmFacebookAction(ScreenBehaviour sourceScreen)
	{
		_sourceScreen = sourceScreen;
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.FacebookConfirmation, 3);
	}// ConfirmFacebookAction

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

		// The type checks come before the mode flag, so a ranking or new-player source is shared
		// as such even during a multiplayer session.
		Screen_ShareRanking shareRanking = _sourceScreen as Screen_ShareRanking;
		if (shareRanking != null)
		{
			SingletonComponent<FacebookValbeza>.Instance.ShareMessage(shareRanking.Message, shareRanking.PîctureURL);
		}
		else if (_sourceScreen is Screen_NewPlayer)
		{
			SingletonComponent<FacebookValbeza>.Instance.SharePlayerBuy();
		}
		else if (PersistenceManager.Instance.Multiplayer)
		{
			// Only the type of the current game is passed here, not the game itself.
			SingletonComponent<FacebookValbeza>.Instance.ShareMultipayerResult(BasketballGame.GetCurrentGame().GetType());
		}
		else
		{
			SingletonComponent<FacebookValbeza>.Instance.ShareTrainingResult(BasketballGame.GetCurrentGame().GetType());
		}
	}// OnClickAcceptButton

	private void OnClickBackButton(GameObject go)
	{
		Back();
	}// OnClickBackButton
}// Screen_PublishFacebookConfirmationBehaviour
