/*
 * Game chooser that highlights one of four game types and either launches it or, when opened
 * through StartDialog, hands the choice back to a caller. Each time the screen is enabled it
 * refreshes the coins label, caches each preview image's UITexture and resets the selection to
 * three-point shooting. The four game buttons only change _selectedGame and the preview and
 * highlight objects, through _SelectGame; the Play button acts on that selection. In dialog mode,
 * Close invokes OnClose once with the selection, or with _None on exit, and then drops the
 * callback. Otherwise Play clears the multiplayer flags and starts the chosen game through
 * GameManager.
 */
using System;
using UnityEngine;
using Framework.Audio;
using Framework.GUI;
using Framework.GUI.ScreenActions;
using Framework.Utils;
using RalreVio;

public class Screen_SelectGame2 : ScreenBehaviour
{
	public delegate void OnCloseDelegate(GameManager.eGameType selectedGame);
	
	/// <summary>
	/// Set by StartDialog; Close invokes it at most once and then sets it to null.
	/// </summary>
	public OnCloseDelegate OnClose;
	
	/// <summary>
	/// True from StartDialog until the next Close; OnEnable hides _3dMode while it is set, and Play
	/// closes the screen instead of starting a game.
	/// </summary>
	public bool IsDialog{get; private set;}
	
	[SerializeField]
	private UILabel _coins;
	[SerializeField]
	private GameObject _3PImg;
	[SerializeField]
	private GameObject _21Img;
	[SerializeField]
	private GameObject _PossessionImg;
	[SerializeField]
	private GameObject _SlamdunkImg;
	[SerializeField]
	private GameObject _3dMode;
	[SerializeField]
	private GameObject _3POrange;
	[SerializeField]
	private GameObject _21Orange;
	[SerializeField]
	private GameObject _PossessionOrange;
	[SerializeField]
	private GameObject _SlamdunkOrange;
	[SerializeField]
	private GameObject _EventActive;
	/// <summary>
	/// Serialized, but OnEnable overwrites it, so a value set in the inspector does not survive the
	/// screen being shown.
	/// </summary>
	[SerializeField]
	private GameManager.eGameType _selectedGame;
	
	/// <summary>
	/// Cached in OnEnable and used by _SelectGame, so _SelectGame relies on OnEnable having run
	/// first.
	/// </summary>
	private UITexture _3PTex;
	private UITexture _21Tex;
	private UITexture _PossessionTex;
	private UITexture _SlamdunkTex;
	
	public static void StartDialog(OnCloseDelegate _callback)
	{
		// The screen is pushed first and then looked up by the same ScreenID, so that the callback
		// and the dialog flag can be attached to it.
		SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.SelectGame, 0,
		                                                          GotoScreenInfo.GotoScreenMode.PUSH_Top, 1,
		                                                          GotoScreenInfo.ModalMode.None, -1);
		Screen_SelectGame2 _screen = SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.SelectGame).GetComponent<Screen_SelectGame2>();
		_screen.OnClose = _callback;
		_screen.IsDialog = true;
	}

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
		
		base.RegisterOnClickEvent("Btn_Play", new ControlInput.OnClickDelegate(this.OnClickPlay));
		
		base.RegisterOnClickEvent("3D_Activated", new ControlInput.OnClickDelegate(this.OnClickZensanex));
		
		base.RegisterOnClickEvent("Btn_Info", new ControlInput.OnClickDelegate(this.OnClickInfo));
	}
	
	public override void OnEnable()
	{		
		_coins.text = RalreVio.PersistenceManager.Instance.Coins.ToString();

		
		_SlamdunkOrange.SetActive(false);
		_PossessionOrange.SetActive(false);
		_21Orange.SetActive(false);
		_3POrange.SetActive(true);
		
		_3PTex = _3PImg.GetComponent<UITexture>();
		_21Tex = _21Img.GetComponent<UITexture>();
		_PossessionTex = _PossessionImg.GetComponent<UITexture>();
		_SlamdunkTex = _SlamdunkImg.GetComponent<UITexture>();
		
		
		_selectedGame = GameManager.eGameType._3PShoot;
		
		_3PImg.SetActive(true);
		_21Img.SetActive(false);
		_PossessionImg.SetActive(false);
		_SlamdunkImg.SetActive(false);
			
		_EventActive.SetActive(false);

		// The 3D mode entry stays hidden while the screen serves as a dialog.
		_3dMode.SetActive(!IsDialog);
		
		// Resetting to _None lets the inequality test in _SelectGame pass. If _3PShoot were left
		// set from above, the call would skip its branch, and the alphas and highlights would not
		// be refreshed.
		_selectedGame = GameManager.eGameType._None;
		_SelectGame(GameManager.eGameType._3PShoot);
	}

	// The back key cancels, as Btn_Back does
	protected override void Back()
	{
		OnClickExit(null);
	}

	private void Close()
	{
		SingletonComponent<GameScreenManager>.Instance.CloseScreen(base.gameObject, 1);
		
		
		// The back sound plays only outside dialog mode; in dialog mode the flag is cleared before
		// the callback, so a later normal opening behaves as a plain menu.
		if(IsDialog)
		{
			IsDialog = false;
			
			if(OnClose != null)
				OnClose(_selectedGame);
			
			// Cleared so the same callback cannot fire again on a later close.
			OnClose = null;
			return;
		}
		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);
	}
	
	private void OnClickZensanex(GameObject go)
	{
		// The answer arrives in OnCloseLanderexPopUp; the confirm sound plays right after the
		// dialog is requested.
		Screen_DialogBehaviour.StartDialog(string.Empty, "_LANDEREX_MSG_LAUNCH_MODE", OnCloseLanderexPopUp,
		                                   Screen_DialogBehaviour.eDialogFlags.IsPopUp | Screen_DialogBehaviour.eDialogFlags.ShowYes | Screen_DialogBehaviour.eDialogFlags.ShowCancel, 730, 516); 
		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
	}
	
	private void OnCloseLanderexPopUp(Screen_DialogBehaviour.eDialogResult result)
	{
		switch(result)
		{
		case Screen_DialogBehaviour.eDialogResult.YES:
			// YES replaces this screen with the team selection screen, shows the glasses popup on
			// that screen and enables the camera manager; NO and CANCEL change nothing.
			SingletonComponent<GameScreenManager>.Instance.GotoScreen((int)GameScreenManager.ScreenID.ScreenLanderex_SelectTeam, 0, GotoScreenInfo.GotoScreenMode.PUSH_Remove_Current, 4,
			                                                          GotoScreenInfo.ModalMode.None, -1);
			SingletonComponent<GameScreenManager>.Instance.GetScreen((int)GameScreenManager.ScreenID.ScreenLanderex_SelectTeam).GetComponent<LanderexScreen_SelectTeamBehaviour>().ShowLanderexGlassesPopUp();
			
			SingletonComponent<LanderexCameraManager>.Instance.Enable();
			break;
		case Screen_DialogBehaviour.eDialogResult.NO:
		case Screen_DialogBehaviour.eDialogResult.CANCEL:
			break;
		}
	}	
	
	private void OnClickInfo(GameObject go)
	{		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack, GlobalParams._sndChannelMenuFX, false, null);		

		// Events are matched by the game's name string, not by the enum. Each non-null event whose
		// TargetGame equals that name opens its own contest dialog, so two matches open two
		// dialogs and no match opens none.
		string gameName = GameManager.GetGameName(_selectedGame);
		
		for(int i = 0; i < GameEventMgr.Instance.GameEvents.Count; i++)
		{
			GameEventMgr.GameEvent _ActiveEvent = GameEventMgr.Instance.GameEvents[i]; 
			
			if(_ActiveEvent == null)
				continue;
			
			if(_ActiveEvent.TargetGame.Equals(gameName))
			{
				Screen_DialogContestBehaviour.StartDialog(_ActiveEvent, null, 730, 516);
			}
		}
	}

	private void OnClick3PShootButton(GameObject go)
	{		
		_SelectGame(GameManager.eGameType._3PShoot);
	}

	private void OnClick21Button(GameObject go)
	{		
		_SelectGame(GameManager.eGameType._21);
	}
	
	private void OnClickPosesionButton(GameObject go)
	{				
		_SelectGame(GameManager.eGameType._Possession);
	}
	
	private void OnClickSlamDunkButton(GameObject go)
	{
		_SelectGame(GameManager.eGameType._SlamDunks);
	}
	
	private void _SelectGame(GameManager.eGameType selectedGame)
	{
		// The toggle sound plays even when the current game is clicked again; the visuals change
		// only for a new selection.
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuToggle, GlobalParams._sndChannelMenuFX, false, null);
		
		if(_selectedGame != selectedGame)
		{
			_selectedGame = selectedGame;
		
			_EventActive.SetActive(false);
			// All four textures drop to alpha 0.1, and then only the selected game's preview image
			// and orange highlight stay active. For example, picking _21 activates _21Img and
			// _21Orange and deactivates the other six objects.
			_3PTex.alpha = 0.1f;
			_21Tex.alpha = 0.1f;
			_PossessionTex.alpha = 0.1f;
			_SlamdunkTex.alpha = 0.1f;
			
			_3PImg.SetActive(_selectedGame == GameManager.eGameType._3PShoot);
			_21Img.SetActive(_selectedGame == GameManager.eGameType._21);
			_PossessionImg.SetActive(_selectedGame == GameManager.eGameType._Possession);
			_SlamdunkImg.SetActive(_selectedGame == GameManager.eGameType._SlamDunks);
			
			_3POrange.SetActive(_selectedGame == GameManager.eGameType._3PShoot);
			_21Orange.SetActive(_selectedGame == GameManager.eGameType._21);
			_PossessionOrange.SetActive(_selectedGame == GameManager.eGameType._Possession);
			_SlamdunkOrange.SetActive(_selectedGame == GameManager.eGameType._SlamDunks);
		}
	}
	
	private void Play3PShoot()
	{		
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);				
		
		// Each Play method clears both multiplayer flags before asking GameManager to start its
		// game.
		RalreVio.PersistenceManager.Instance.MultiplayerResult = false;
		RalreVio.PersistenceManager.Instance.Multiplayer = false;
		
		GameManager.Instance.Start3P();
	}
	
	private void Play21()
	{
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);
		
		RalreVio.PersistenceManager.Instance.MultiplayerResult = false;
		RalreVio.PersistenceManager.Instance.Multiplayer = false;
		
		GameManager.Instance.Start21();
	}
	
	private void PlayPossession()
	{
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);		
		
		RalreVio.PersistenceManager.Instance.MultiplayerResult = false;
		RalreVio.PersistenceManager.Instance.Multiplayer = false;
		
		GameManager.Instance.StartLP(false, false, true, null);
	}
	
	private void PlaySlamdunks()
	{
		SingletonComponent<AudioManager>.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX, false, null);		
		
		RalreVio.PersistenceManager.Instance.MultiplayerResult = false;
		RalreVio.PersistenceManager.Instance.Multiplayer = false;
		
		GameManager.Instance.StartDunkContest();		
	}
	
	private void OnClickExit(GameObject go)
	{
		// Exit reports _None, so a dialog caller can tell a cancel from a choice.
		_selectedGame = GameManager.eGameType._None;
		
		Close();
	}
	
	
	private void OnClickPlay(GameObject go)
	{
		// In dialog mode, Play only closes and passes the current selection to OnClose; nothing is
		// started here.
		if(IsDialog)
		{
			Close();
			return;
		}
		
		switch(_selectedGame)
		{
		case GameManager.eGameType._3PShoot:Play3PShoot();
			break;
		case GameManager.eGameType._21:Play21();
			break;
		case GameManager.eGameType._Possession:PlayPossession();
			break;
		case GameManager.eGameType._SlamDunks:PlaySlamdunks();
			break;
		// Any value other than the four listed types, such as _None, is only logged.
		default:Debug.LogError("Missing case statement for: " + _selectedGame);
			break;
		}
	}
}
