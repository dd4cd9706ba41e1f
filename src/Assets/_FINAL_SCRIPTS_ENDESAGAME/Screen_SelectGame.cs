/*
 * Menu screen with four game buttons and a back button that shows the player's coin count and
 * launches games straight from its click handlers. Awake wires each named button to a handler.
 * OnEnable refreshes the coins label and clears _blocked each time the screen is shown. The
 * three-point and 21 handlers need a player description. They push a HUD screen and then the game
 * screen, clear the Multiplayer flag and stop the menu music loop. The possession handler instead
 * needs at least three bought players and hands off to GameManager.StartLP.
 */
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using RalreVio;

public class Screen_SelectGame : ScreenBehaviour
{
	[SerializeField]
	private UILabel _coins;
	/// <summary>
	/// Set once a three-point or 21 game has been launched, and reset in OnEnable; only
	/// OnClickPosesionButton reads it, and it ignores clicks while it is true.
	/// </summary>
	private bool _blocked;	

	public override void SetupScreen()
	{
		base.SetupScreen();
		
		base.gameObject.SetActive(true);
		
	}

	public override void Awake()
	{
		base.Awake();	

		base.RegisterOnClickEvent("Btn_3PShoot", new ControlInput.OnClickDelegate(this.OnClick3PShootButton));
		base.RegisterOnClickEvent("Btn_21", new ControlInput.OnClickDelegate(this.OnClick21Button));
		base.RegisterOnClickEvent("Btn_Posesion", new ControlInput.OnClickDelegate(this.OnClickPosesionButton));
		base.RegisterOnClickEvent("Btn_SlamDunk", new ControlInput.OnClickDelegate(this.OnClickSlamDunkButton));
		base.RegisterOnClickEvent("Btn_Back", new ControlInput.OnClickDelegate(this.OnClickExit));		
	}

	public override void OnEnable()
	{		
		_coins.text = RalreVio.PersistenceManager.Instance.Coins.ToString();
		_blocked = false;
	}

	protected override void Back()
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(base.gameObject, 1);
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}

	private void OnClick3PShootButton(GameObject go)
	{	
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
		// Without a player description no game starts, and the team dialog is shown in place of
		// this screen; the OK sound above has already played either way.
		if( RalreVio.PersistenceManager.Instance.PlayerDesc == null)
		{
			Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
		                                ScreenAction.ScreenActionID.Transition_Center, null, null, null);
			return;
		}

		// GotoScreen reports whether the push happened; on false nothing below runs, so the game
		// screen, the flags and the music stay as they were.
		if(!SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUD3P, 0,
		                                                          GotoScreenInfo.GotoScreenMode.PUSH_Top, 1,
		                                                          GotoScreenInfo.ModalMode.None, -1))
			return;
		

		// The game screen follows the HUD and is pushed in PUSH_Remove_All mode rather than
		// PUSH_Top.
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.TripleGame, 2,
		                                                          GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1,
		                                                          GotoScreenInfo.ModalMode.None, -1);
		
		RalreVio.PersistenceManager.Instance.MultiplayerResult = false;
        RalreVio.PersistenceManager.Instance.Multiplayer = false;
		
			_blocked = true;
			
			// The channel is stopped only if the menu loop is playing on it; otherwise the channel
			// keeps whatever it is playing.
			if(SingletonComponent<AudioManager>.Instance.IsAudioPlaying(
				GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false))
			{
				SingletonComponent<AudioManager>.Instance.StopChannel(
					GlobalParams._sndChannelMenuMusic, false);
			}
		
	}

	private void OnClick21Button(GameObject go)
	{		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);		
		

		if( RalreVio.PersistenceManager.Instance.PlayerDesc == null)
		{
			Screen_TeamBehaviour.ShowDialog(GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
		                                ScreenAction.ScreenActionID.Transition_Center, null, null, null);
			return;
		}

		if(!SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.HUD21, 0, GotoScreenInfo.GotoScreenMode.PUSH_Top, 1,
		                                                          GotoScreenInfo.ModalMode.None, -1))
			return;
		
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Game21, 2, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1,
		                                                          GotoScreenInfo.ModalMode.None, -1);
		
		// Unlike the three-point handler, this one clears only Multiplayer; MultiplayerResult
		// keeps its previous value.
		RalreVio.PersistenceManager.Instance.Multiplayer = false;
		
		
		_blocked = true;
		
		if(SingletonComponent<AudioManager>.Instance.IsAudioPlaying(
			GlobalParams._sndMenuMusicLoop01, GlobalParams._sndChannelMenuMusic, false))
		{
			SingletonComponent<AudioManager>.Instance.StopChannel(
				GlobalParams._sndChannelMenuMusic, false);
		}	

		
		
	}
	
	private void OnClickPosesionButton(GameObject go)
	{	
		if(_blocked)
			return;	
		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);		
		
		// Possession needs at least three bought players; with two or fewer, a popup keyed
		// _3PLAYERS_TO_PLAY replaces this screen and nothing starts.
		if(RalreVio.PersistenceManager.Instance.getNumPlayersBought() < 3)
		{
			Screen_PopUp.ShowPopup(string.Empty, "_3PLAYERS_TO_PLAY", GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current,
		                                ScreenAction.ScreenActionID.Transition_Center);
			return;
		}			
		
		RalreVio.PersistenceManager.Instance.MultiplayerResult = false;
		RalreVio.PersistenceManager.Instance.Multiplayer = false;
			
		GameManager.Instance.StartLP(false, false, true, null);
	}
	
	private void OnClickSlamDunkButton(GameObject go)
	{
		// Only plays the confirm sound; this button starts no game.
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);		
	}
	
	private void OnClickExit(GameObject go)
	{
		// Returns to Main in PUSH_Remove_All mode, unlike Back(), which only closes this screen.
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.Main, 0,
		                                                          GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, 1,
		                                                          GotoScreenInfo.ModalMode.None, -1);
			
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);		
	}

}
