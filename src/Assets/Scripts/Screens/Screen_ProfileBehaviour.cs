/*
 * Profile screen that shows coins, team emblem, login state and per-game statistics for either
 * training or multiplayer play. Awake builds a row of five game indicators, and the arrow buttons
 * cycle through them. Each change of game or stats tab ends in RefreshCurrentGameData, which
 * rebuilds every label from the persisted statistics. Changing the nickname goes through the
 * network component and is answered by OnProfileNameChanged.
 */
using UnityEngine;
using RalreVio;
using Framework.GUI;
using Framework.Utils;
using Framework.GUI.ScreenActions;
using Framework.PlatformNetwork;
using Framework.Stats;
using Framework.Audio;

public class Screen_ProfileBehaviour : ScreenBehaviour 
{
    /// <summary>
    /// Values run from 0 to 3 in the same order as the games on the profile carousel.
    /// </summary>
    public enum SelectedGameTab
    {
        _3P = 0,
        _LP = 1,
        _21 = 2,
        _Dunk = 3
    }

    /// <summary>
    /// SINGLE shows training statistics; MULTI shows multiplayer statistics.
    /// </summary>
    private enum eStatsType
    {
        SINGLE = 0,
        MULTI = 1
    }

	[SerializeField] private UILabel	_lblTime;
	[SerializeField] private UILabel	_lblPoints;
	[SerializeField] private UILabel	_lblEffectiveness;
	[SerializeField] private UILabel	_lblGames;
	[SerializeField] private UILabel	_lblMaxSpell;
    [SerializeField] private UILabel    _lblShotsClean;
    [SerializeField] private UILabel    _coins;
    [SerializeField] private UILabel    _coinsProf;
    [SerializeField] private UILabel    _lblCaptionEffectiveness;
    [SerializeField] private UILabel    _lblCaptionMaxSpell;
    [SerializeField] private UILabel    _lblCaptionShotsClean;
    [SerializeField] private UILabel    _rankingPos;
    [SerializeField] private GameObject _login;
	[SerializeField] private GameObject _logout;
	[SerializeField] private GameObject _loading;
	[SerializeField] private GameObject _barrier;
    [SerializeField] private GameObject _Training_GlowTab;
    [SerializeField] private GameObject _Multiplayer_GlowTab;
	[SerializeField] private UILabel 	_email;
	[SerializeField] private UILabel 	_profileName;
	[SerializeField] private UIInput	_pass;
	[SerializeField] private UIInput	_profileNameInput;
    [SerializeField] private UISprite _GameIcon;
    [SerializeField] private UISprite _MultiStatsBtn;
    [SerializeField] private UISprite _TrainingStatsBtn;
    [SerializeField] private UISprite _TeamEmblemProfile;
    [SerializeField] private UILabel _lblGameTitle;
    [SerializeField] private UIGrid _uiGridInd;
    [SerializeField] private Color _colorInd;
    [SerializeField] private Color _colorIndSelected;

	private bool _logoutAdvice = false;
    /// <summary>
    /// Selects which stats block RefreshCurrentGameData reads.
    /// </summary>
    private eStatsType _statType = eStatsType.SINGLE;
    /// <summary>
    /// Starts at the enum's default value; Awake then sets it through SetGame.
    /// </summary>
    private GameManager.eGameType _selectedGame;

	public override void SetupScreen ()
	{
		base.SetupScreen ();
		gameObject.SetActive(true);
		UpdateScreen ();
        // Forces the training tab, which plays the menu sound and refreshes. The next line
        // refreshes once more.
        OnClickSwitchStats(_TrainingStatsBtn.gameObject);
        RefreshCurrentGameData();
	}
	
	public override void Awake()
	{
		base.Awake();
        RegisterOnClickEvent("Btn_Register", OnClickRegisterButton);
		RegisterOnClickEvent("Btn_Back", OnClickBackButton);
		RegisterOnClickEvent("Btn_Logout", OnClickLogOutButton);
        RegisterOnClickEvent("Btn_ArrowBack", ChangeGameStats);
        RegisterOnClickEvent("Btn_ArrowNext", ChangeGameStats);
        RegisterOnClickEvent("Btn_Multiplayer", OnClickSwitchStats);
        RegisterOnClickEvent("Btn_Training", OnClickSwitchStats);

        // The grid begins with one indicator. Each pass clones the previous clone, so four passes
        // give five indicators named "1" to "4" after the original.
        GameObject goToClone = _uiGridInd.transform.GetChild(0).gameObject;

        for (int i = 1; i < 5; i++)
        {
            Vector3 oldScale = goToClone.transform.localScale;

            goToClone = Instantiate(goToClone, goToClone.transform.position, goToClone.transform.rotation) as GameObject;
            goToClone.name = "" + i;
            // Reparenting a Transform this way keeps its world scale and changes its local scale,
            // so the original local scale is put back afterwards.
            goToClone.transform.parent = _uiGridInd.transform;
            goToClone.transform.localScale = oldScale;
            goToClone.GetComponent<UISprite>().color = _colorInd;
        }

        // Lays out the new children before SetGame colours one of them by its child index.
        _uiGridInd.Reposition();
        SetGame(GameManager.eGameType._3PShoot);
	}
	
	public override void OnEnable()
	{		
	}
	
	public void UpdateScreen()
	{
        // Coins update even when there is no network component, because the early return comes
        // after these lines.
        _coins.text = PersistenceManager.Instance.Coins.ToString();
        _coinsProf.text = PersistenceManager.Instance.Coins.ToString();
		
		if(SingletonComponent<ApplicationNetwork>.Instance == null)
		{
			return;
		}

        RefreshCurrentGameData();
        Team myTeam = TeamsData.Instance.getTeam(PersistenceManager.Instance.Team);
        _TeamEmblemProfile.spriteName = myTeam.Logo;		
	}
	
    public void OnNickChanged()
	{
		// Names longer than 20 characters are rejected with a popup, and both fields are restored
		// from the network profile name. An empty name is ignored without a message.
		if(_profileName.text.Length>20)
		{
			Screen_PopUp.ShowPopup("_ERROR", "_ERROR_NICK_LARGE", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);
			_profileName.text = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
			_profileNameInput.value = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
			SingletonComponent<AppStatsManager>.Instance.NewEvent("Login usuario", "Cambio nombre", "Error"); 
			return;
		}
		else if(_profileName.text.Length<1)
		{
			return;
		}
		
		// Removing the handler before adding it keeps exactly one subscription, even when the
		// nickname is changed several times.
		SingletonComponent<ApplicationNetwork>.Instance.OnProfileNameEvent -=OnProfileNameChanged;
		SingletonComponent<ApplicationNetwork>.Instance.OnProfileNameEvent +=OnProfileNameChanged;
		SingletonComponent<ApplicationNetwork>.Instance.Cmd_SetProfileName(_profileName.text);
	}
	
	/// <summary>
	/// Network callback for a nickname change. On failure both fields are restored from the network
	/// profile name. Either result is logged as a stats event.
	/// </summary>
	public void OnProfileNameChanged(bool success, bool nosequees, string newname)
	{
		if(!success)
		{
			Screen_PopUp.ShowPopup("_ERROR", "_ERROR_NICK", GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, ScreenAction.ScreenActionID.Transition_Center);
			_profileNameInput.value = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
			_profileName.text = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();
			SingletonComponent<AppStatsManager>.Instance.NewEvent("Login usuario", "Cambio nombre", "Error");
		}
		else
		{
			SingletonComponent<AppStatsManager>.Instance.NewEvent("Login usuario", "Cambio nombre", "OK");
		}
	}
	
	public void LogOut()
	{
		_login.SetActive (true);
		_logout.SetActive (false);
		// Records a pending logout message and clears the credential fields so they start empty on
		// the next login.
		_logoutAdvice = true;
		_email.text = string.Empty;
		_pass.value = string.Empty;
	}

	protected override void Back()
	{
		// Back is ignored while the loading indicator is shown. OnClickBackButton applies the same
		// guard.
		if(_loading.activeInHierarchy)
		{
			return;
		}	
		
		GameScreenManager.Instance.CloseScreen(gameObject);
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack,GlobalParams._sndChannelMenuFX);
	}

    private void OnClickSwitchStats(GameObject go)
    {
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);

        // Any button other than Btn_Training selects multiplayer stats.
        _statType = (go.name == "Btn_Training" ? eStatsType.SINGLE : eStatsType.MULTI);

        RefreshCurrentGameData();
    }

    private void ChangeGameStats(GameObject go)
    {
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);

        GameManager.eGameType newGameType = _selectedGame;

        if (go.name == "Btn_ArrowNext")
        {
            // Moving forward adds 1, and moving back adds 4. After the modulo 5 below, both wrap
            // within 0 to 4. For example, 4 + 1 = 5 gives 0, and 0 + 4 gives 4, which is one step
            // back.
            newGameType = (GameManager.eGameType)(newGameType + 1);
        }
        else if (go.name == "Btn_ArrowBack")
        {
            newGameType = (GameManager.eGameType)(newGameType + 4);
        }

        newGameType = (GameManager.eGameType)((int)newGameType % 5);
        SetGame(newGameType);
        RefreshCurrentGameData();
    }

    /// <summary>
    /// Updates the icon and title, then moves the highlight. The previous game's indicator goes
    /// back to the normal colour unless it was _None, and the new game's indicator, found by its
    /// enum value as child index, takes the selected colour.
    /// </summary>
    private void SetGame(GameManager.eGameType gameType)
    {
        GameManager.eGameType oldGameType = _selectedGame;
        _selectedGame = gameType;
        _GameIcon.spriteName = GameManager.k_GameIconNames[(int)gameType];
        _lblGameTitle.text = Localization.Get(GameManager.k_GameTextLabel[(int)gameType]);

        if(oldGameType != GameManager.eGameType._None)
        {
            _uiGridInd.transform.GetChild((int)oldGameType).GetComponent<UISprite>().color = _colorInd;
        }

        _uiGridInd.transform.GetChild((int)gameType).GetComponent<UISprite>().color = _colorIndSelected;
    }

    private void RefreshCurrentGameData()
    {
        // The game's name is the key into the persisted stats dictionary. It is turned back into a
        // game type for the ranking array.
        string gameTypeName = GameManager.GetGameName(_selectedGame);
        _GameIcon.spriteName = GameManager.k_GameIconNames[(int)_selectedGame];
        _lblGameTitle.text = Localization.Get(GameManager.k_GameTextLabel[(int)_selectedGame]);

        GameStats gameStats = PersistenceManager.Instance.GameStatsDic[gameTypeName];
        PlayerStats playTypeStat = null;

        if(_statType == eStatsType.SINGLE)
        {
            playTypeStat = gameStats.TrainingStats;
        }
        else
        {
            playTypeStat = gameStats.MultiplayerStats;
        }

        GameManager.eGameType gameType = GameManager.GetGameByName(gameTypeName);

        // A ranking position of 0 is shown as "00". The ranking is shown only on the multiplayer
        // tab.
        _rankingPos.text = (PersistenceManager.Instance.RankingPosition[(int)gameType] == 0) ? "00" : 
            PersistenceManager.Instance.RankingPosition[(int)gameType].ToString();
        _rankingPos.transform.parent.gameObject.SetActive(_statType == eStatsType.MULTI);

        // The multiplayer button's alpha set here is overridden below by the login state.
        _TrainingStatsBtn.alpha = (_statType == eStatsType.SINGLE) ? 1.0f : 0.5f;
        _MultiStatsBtn.alpha = (_statType == eStatsType.MULTI) ? 1.0f : 0.5f;
        _Training_GlowTab.SetActive(_statType == eStatsType.SINGLE);
        _Multiplayer_GlowTab.SetActive(_statType == eStatsType.MULTI);

        // Splits the played seconds into hours, minutes and seconds. For example, 3725 gives
        // minutes 62 and seconds 5, then hours 1 and minutes 2, shown as "1h 2m 5s".
        int seconds = (int)playTypeStat._timePlayed;
        int minutes = seconds / 60;
        seconds %= 60;

        int hours = minutes / 60;
        minutes %= 60;

        _lblTime.text = hours.ToString() + "h " + minutes.ToString() + "m " + seconds.ToString() + "s";
        _lblGames.text = playTypeStat._games.ToString();
        _lblCaptionEffectiveness.text = Localization.Get("_EFECTIVENESS");

        // Last-possession and dunk games reuse the same labels with other captions. Every other
        // game keeps the default caption.
        if(_selectedGame == GameManager.eGameType._Possession)
        {
            _lblCaptionEffectiveness.text = Localization.Get("_DRIBBLES");
        }
        else if(_selectedGame == GameManager.eGameType._SlamDunks)
        {
            _lblCaptionEffectiveness.text = Localization.Get("_COMPLETE_DUNKS");   
        }

        // For these two game names the success count is shown as a raw number. Every other game
        // shows a percentage: 7 successes out of 20 shots gives "35.0%". Zero shots shows "0%",
        // which avoids dividing by zero.
        if (gameTypeName == "ultimaPosesion" || gameTypeName == "mates")
        {
            _lblEffectiveness.text = playTypeStat._shotsSuccess.ToString();
        }
        else
        {
            _lblEffectiveness.text = playTypeStat._shotsDone == 0 ? "0%" : string.Format("{0:0.0}%", (float)playTypeStat._shotsSuccess / (float)playTypeStat._shotsDone * 100.0f);
        }

        _lblMaxSpell.text = playTypeStat._maxSpell.ToString();      
        _lblCaptionMaxSpell.text = Localization.Get("_EFECTIVENESS");
        if(_selectedGame == GameManager.eGameType._Possession)
        {
            _lblCaptionMaxSpell.text = Localization.Get("_BLOCKS");
        }
        else if (_selectedGame == GameManager.eGameType._SlamDunks)
        {
            _lblCaptionMaxSpell.text = Localization.Get("_PERFECT_DUNKS");
        }

        _lblShotsClean.text = playTypeStat._shotsClean.ToString();
        _lblCaptionShotsClean.text = Localization.Get("_CLEAN_SHOTS");

        if(_selectedGame == GameManager.eGameType._Possession)
        {
            _lblCaptionShotsClean.text = Localization.Get("_PASSES");
        }
        else if(_selectedGame == GameManager.eGameType._SlamDunks)
        {
            _lblCaptionShotsClean.text = Localization.Get("_PERFECT_GAMES");
        }

        _lblPoints.text = playTypeStat._bestScore.ToString();

        _profileName.text = SingletonComponent<ApplicationNetwork>.Instance.GetProfileName();

        // Positive credentials show the logout panel and a fully visible multiplayer tab.
        // Otherwise the login panel shows and the multiplayer tab becomes invisible (alpha 0).
        if (SingletonComponent<ApplicationNetwork>.Instance.GetCredentials() > 0)
        {
            _login.SetActive(false);
            _logout.SetActive(true);
            _MultiStatsBtn.alpha = 1.0f;
        }
        else
        {           
            _login.SetActive(true);
            _logout.SetActive(false);
            _MultiStatsBtn.alpha = 0.0f;
        }

        // The barrier is always hidden once the data has been filled in.
        _barrier.SetActive(false);
    }

    private void OnClickRegisterButton(GameObject go)
    {
        // Opens the registration page in the external browser, then plays a sound and records the
        // click.
        Application.OpenURL("https://www.league-portal.example/registro/?refer_action=allstar");
        AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK, GlobalParams._sndChannelMenuFX);
        SingletonComponent<AppStatsManager>.Instance.NewEvent("Login usuario", "Click registrar", "Total");
    }
	
	private void OnClickBackButton(GameObject go)
	{
		if(_loading.activeInHierarchy)
		{
			return;
		}		
		
		GameScreenManager.Instance.CloseScreen(gameObject);	
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuBack,GlobalParams._sndChannelMenuFX);
	}
	
	private void OnClickLogOutButton(GameObject go)
	{
		AudioManager.Instance.CreateAudioAndPlay(GlobalParams._sndMenuOK,GlobalParams._sndChannelMenuFX);
		// The logout confirmation screen replaces every screen on the stack; logging out happens
		// there, not in this handler.
		GameScreenManager.Instance.GotoScreen((int)GameScreenManager.ScreenID.LogoutConfirmation, 3, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All, (int)ScreenAction.ScreenActionID.Transition_Center);
		SingletonComponent<AppStatsManager>.Instance.NewEvent("Login usuario", "Click logout", "Total");
	}

    private void ShowPopupMessage(string strTextLabel)
    {
        Screen_PopUp.ShowPopup(string.Empty, strTextLabel, GotoScreenInfo.GotoScreenMode.PUSH_Remove_All
            , ScreenAction.ScreenActionID.Transition_Center);
    }
}
